using System.Text.Json;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

[JsonSourceGenerationOptions(
    WriteIndented = true,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
[JsonSerializable(typeof(DiagnosticState))]
internal sealed partial class DiagnosticJson : JsonSerializerContext
{
}
