using System;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

/// <summary>
/// One line of the activity file: the engine narrating itself so a report can
/// be built after the fact.
/// </summary>
public sealed record ActivityFact
{
    /// <summary>When the outcome landed.</summary>
    [JsonPropertyName("at")]
    public required DateTimeOffset At { get; init; }

    /// <summary>
    /// Required: an initializer must set it, and System.Text.Json refuses a line with no
    /// "direction". Kind and Outcome follow the same rule.
    /// </summary>
    [JsonPropertyName("direction")]
    public required string Direction { get; init; }

    [JsonPropertyName("kind")]
    public required string Kind { get; init; }

    [JsonPropertyName("outcome")]
    public required string Outcome { get; init; }

    /// <summary>Error code or refusal reason; null for succeeded.</summary>
    [JsonPropertyName("code")]
    public string? Code { get; init; }

    /// <summary>File size where the callback carried one, for upload entries.</summary>
    [JsonPropertyName("size")]
    public long? Size { get; init; }

    /// <summary>Sync-queue row id.</summary>
    [JsonPropertyName("entry_id")]
    public Guid? EntryId { get; init; }
}
