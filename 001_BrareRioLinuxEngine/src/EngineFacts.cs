using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

/// <summary>
/// What the engine knows about itself. Unlike <see cref="ActivityFact"/>
/// these are point-in-time counts rather than narrated events.
/// </summary>
public sealed record EngineFacts
{
    /// <summary>The account the engine was watching.</summary>
    [JsonPropertyName("account_id")]
    public Guid? AccountId { get; init; }

    /// <summary>Everything still in the queue.</summary>
    [JsonPropertyName("queue_total")]
    public int QueueTotal { get; init; }

    /// <summary>Seconds until the next item is due to run; null when the queue is empty.</summary>
    [JsonPropertyName("next_due_in_seconds")]
    public long? NextDueInSeconds { get; init; }

    /// <summary>Stuck items by kind.</summary>
    [JsonPropertyName("stuck_by_kind")]
    public IReadOnlyDictionary<string, int> StuckByKind { get; init; } = new Dictionary<string, int>();

    /// <summary>
    /// Defaults to an empty map, like StuckByKind, so an unset value is written as {} rather than
    /// null.
    /// </summary>
    [JsonPropertyName("stuck_by_code")]
    public IReadOnlyDictionary<string, int> StuckByCode { get; init; } = new Dictionary<string, int>();

    [JsonPropertyName("refused_names_by_code")]
    public IReadOnlyDictionary<string, int> RefusedNamesByCode { get; init; } = new Dictionary<string, int>();

    [JsonPropertyName("long_paths")]
    public int LongPaths { get; init; }

    [JsonPropertyName("held_deletions")]
    public int HeldDeletions { get; init; }

    [JsonPropertyName("transfers")]
    public int Transfers { get; init; }

    /// <summary>
    /// Long rather than int: a total over 2,147,483,647 bytes, about 2 GiB, would overflow an int.
    /// </summary>
    [JsonPropertyName("transfer_bytes")]
    public long TransferBytes { get; init; }

    [JsonPropertyName("unchecked_folders")]
    public int UncheckedFolders { get; init; }

    /// <summary>
    /// Nullable, unlike UncheckedFolders, so null stays distinct from a count of zero when written
    /// out; StrayParents and IndexBytes follow the same rule.
    /// </summary>
    [JsonPropertyName("missing_unchecked")]
    public int? MissingUnchecked { get; init; }

    /// <summary>
    /// Folders declaring a parent that is neither a known folder nor the current
    /// root.
    /// </summary>
    [JsonPropertyName("stray_parents")]
    public int? StrayParents { get; init; }

    [JsonPropertyName("index_bytes")]
    public long? IndexBytes { get; init; }

    [JsonPropertyName("last_sweep")]
    public SweepFacts? LastSweep { get; init; }

    [JsonPropertyName("last_feed")]
    public FeedFacts? LastFeed { get; init; }
}
