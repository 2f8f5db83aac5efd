using System.Text.Json;
using System.Text.Json.Serialization;

namespace BrareRio.Core.Api;

/// <summary>What an entry is; the service spells it in snake case ("file", "folder", "backup_root").</summary>
[JsonConverter(typeof(SnakeCase<EntryKind>))]
public enum EntryKind { File, Folder, Root, BackupRoot, Disappeared }

/// <summary>What one change in the changelog did to its entry.</summary>
[JsonConverter(typeof(SnakeCase<ChangeKind>))]
public enum ChangeKind { Upserted, Trashed, Purged }

/// <summary>One change: the entry as it now stands, or only its id when it is gone.</summary>
public sealed record Change
{
    [JsonPropertyName("kind")]
    public required ChangeKind Kind { get; init; }

    [JsonPropertyName("entry_id")]
    public Guid EntryId { get; init; }

    [JsonPropertyName("entry")]
    public DriveEntry? Entry { get; init; }
}

/// <summary>One page of the changelog, and the cursor to read on from.</summary>
public sealed record ChangePage
{
    [JsonPropertyName("changes")]
    public IReadOnlyList<Change> Changes { get; init; } = [];

    [JsonPropertyName("cursor")]
    public string? Cursor { get; init; }

    [JsonPropertyName("has_more")]
    public bool HasMore { get; init; }
}

internal sealed class SnakeCase<T>() : JsonStringEnumConverter<T>(JsonNamingPolicy.SnakeCaseLower, false)
    where T : struct, Enum;
