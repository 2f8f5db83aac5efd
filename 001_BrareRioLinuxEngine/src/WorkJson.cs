using System.Text.Json;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

[JsonSourceGenerationOptions(
    PropertyNamingPolicy   = JsonKnownNamingPolicy.SnakeCaseLower,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
[JsonSerializable(typeof(WorkPayload))]
internal sealed partial class WorkJson : JsonSerializerContext
{
}
