using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine.Backups;

[JsonSerializable(typeof(Dictionary<string, long>))]
[JsonSerializable(typeof(BackupList))]
[JsonSourceGenerationOptions(
    PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
internal sealed partial class BackupJson : JsonSerializerContext;
