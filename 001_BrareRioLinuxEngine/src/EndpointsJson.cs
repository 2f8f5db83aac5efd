using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

[JsonSerializable(typeof(EndpointsFile))]
internal sealed partial class EndpointsJson : JsonSerializerContext
{
}
