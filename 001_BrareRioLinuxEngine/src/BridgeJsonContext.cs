using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

/// <summary>
/// System.Text.Json source-generated metadata for every type that crosses the
/// bridge, so serialisation needs no runtime reflection. Null values are not written.
/// </summary>
[JsonSerializable(typeof(BridgeMessage))]
[JsonSerializable(typeof(StatusPayload))]
[JsonSerializable(typeof(ProblemsPayload))]
[JsonSerializable(typeof(ActivityPayload))]
[JsonSerializable(typeof(TransfersPayload))]
[JsonSerializable(typeof(NavigatePayload))]
[JsonSerializable(typeof(SettingsPayload))]
[JsonSerializable(typeof(LocalSpacePayload))]
[JsonSerializable(typeof(FreedPayload))]
[JsonSerializable(typeof(AvatarPayload))]
[JsonSerializable(typeof(BackupsPayload))]
[JsonSerializable(typeof(EstimatePayload))]
[JsonSerializable(typeof(ExportPayload))]
[JsonSourceGenerationOptions(DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
internal sealed partial class BridgeJson : JsonSerializerContext;
