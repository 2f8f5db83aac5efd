using System.Text.Json;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

[JsonSourceGenerationOptions(
    PropertyNamingPolicy = JsonKnownNamingPolicy.SnakeCaseLower,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
[JsonSerializable(typeof(EngineResponse))]
[JsonSerializable(typeof(EventData))]
[JsonSerializable(typeof(BackupSummary))]
[JsonSerializable(typeof(BackupDetail))]
[JsonSerializable(typeof(BackupTransfers))]
[JsonSerializable(typeof(TransferSummary))]
[JsonSerializable(typeof(TransferList))]
[JsonSerializable(typeof(RemoteGroup))]
[JsonSerializable(typeof(RemoteList))]
[JsonSerializable(typeof(RemoteItem[]))]
[JsonSerializable(typeof(JsonElement))]
[JsonSerializable(typeof(string[]))]
[JsonSerializable(typeof(FileItem[]))]
[JsonSerializable(typeof(PlacesList))]
[JsonSerializable(typeof(SetupState))]
[JsonSerializable(typeof(AuthStatus))]
[JsonSerializable(typeof(AuthStart))]
[JsonSerializable(typeof(AppVersion))]
[JsonSerializable(typeof(TransferProgress))]
[JsonSerializable(typeof(TransfersList))]
[JsonSerializable(typeof(RcloneMount[]))]
[JsonSerializable(typeof(ProcessList))]
[JsonSerializable(typeof(ProcessKillResult))]
[JsonSerializable(typeof(RcloneCp[]))]
[JsonSerializable(typeof(CleanupResult))]
[JsonSerializable(typeof(OfflineStatus))]
internal partial class JsonContext : JsonSerializerContext;
