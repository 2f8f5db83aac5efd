using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine
{
  [JsonSourceGenerationOptions(DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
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
  internal sealed partial class BridgeJson : JsonSerializerContext { }
}
