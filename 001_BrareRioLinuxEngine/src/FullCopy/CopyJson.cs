using System.Text.Json;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine.FullCopy;

/// <summary>
/// Les métadonnées de sérialisation des tableaux de Guid construits ici, produites par le source
/// generator, sans réflexion.
/// </summary>
[JsonSerializable(typeof(Guid[]), TypeInfoPropertyName = "GuidArray")]
internal sealed partial class CopyJson : JsonSerializerContext;
