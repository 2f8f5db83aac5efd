using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine
{
    /// <summary>
    /// Source-generated JsonSerializerContext for System.Text.Json,
    /// eliminating reflection-based serialization for included types.
    /// </summary>
    [global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(DefaultIgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::BrareRio.Linux.Engine.SetupPayload))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::BrareRio.Linux.Engine.UpdatePayload))]
    [global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::BrareRio.Linux.Engine.PickPayload))]
    internal sealed partial class SetupJson : JsonSerializerContext
    {
    }
}
