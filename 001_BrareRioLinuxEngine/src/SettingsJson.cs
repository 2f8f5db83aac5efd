using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine
{
    [JsonSourceGenerationOptions(WriteIndented = true)]
    [JsonSerializable(typeof(ClientSettings))]
    internal sealed partial class SettingsJson : JsonSerializerContext
    {
    }
}
