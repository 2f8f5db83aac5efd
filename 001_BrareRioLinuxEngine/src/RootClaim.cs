namespace BrareRio.Linux.Engine;

using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// The file that makes a sync root recognizable as this app's: the tenant it is
/// attached to and where the path sits.
/// </summary>
public sealed record RootClaim
{
    /// <summary>
    /// The JSON names are fixed, so renaming the properties keeps the file format. Because both are
    /// required, System.Text.Json throws when either is absent.
    /// </summary>
    [JsonPropertyName("root")]
    public required string Root { get; init; }

    [JsonPropertyName("tenant")]
    public required Guid Tenant { get; init; }
}
