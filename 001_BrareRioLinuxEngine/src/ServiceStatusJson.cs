using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace BrareRio.Linux.Engine;

[JsonSourceGenerationOptions(
    RespectNullableAnnotations = true)]
[JsonSerializable(typeof(PublicServiceStatus))]
internal sealed partial class ServiceStatusJson : JsonSerializerContext
{
}
