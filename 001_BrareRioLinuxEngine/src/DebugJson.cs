using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

/// <summary>
/// The source generator for <see cref="SystemFacts"/>, <see cref="EngineFacts"/>
/// and the list of <see cref="ActivityFact"/> entries. The serializer writes the
/// shape it was compiled against instead of reflecting over it at run time.
/// </summary>
/// <remarks>
/// JsonIgnoreCondition.WhenWritingNull: a property that is null is left out of
/// the output rather than written as null.
///
/// Indented, so that a human who runs the debug command can read the document.
/// </remarks>
[JsonSourceGenerationOptions(
    WriteIndented = true,
    DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
[JsonSerializable(typeof(SystemFacts))]
[JsonSerializable(typeof(EngineFacts))]
[JsonSerializable(typeof(IReadOnlyList<ActivityFact>), TypeInfoPropertyName = "IReadOnlyListActivityFact")]

internal sealed partial class DebugJson : JsonSerializerContext
{
}
