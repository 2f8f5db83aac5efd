using BrareRio.Core.Api;

namespace BrareRio.Core.Index;

/// <summary>One entry of the index: what the drive holds, what was last synced, and what the disk holds.</summary>
public sealed record IndexedEntry
{
    public Guid EntryId { get; init; }
    public Guid? ParentId { get; init; }
    public string Name { get; init; } = "";
    public EntryKind Kind { get; init; }
    public long Size { get; init; }
    public long Revision { get; init; }
    public DateTimeOffset RemoteMTime { get; init; }
    public Guid? VersionId { get; init; }
    public string? ContentHash { get; init; }
    /// <summary>Derived from the parent chain by <see cref="LocalIndex.RepairPaths"/>; "" is the root.</summary>
    public string? RemotePath { get; init; }
    public RemoteState RemoteState { get; init; }
    public string? ShareLink { get; init; }

    public long? SyncedRevision { get; init; }
    public string? SyncedHash { get; init; }
    public string? SyncedPath { get; init; }

    public string? LocalFileId { get; init; }
    public DateTimeOffset? LocalMTime { get; init; }
    public long? LocalSize { get; init; }
    public PinState PinState { get; init; }

    public SyncState SyncState { get; init; }
    public string? ErrorCode { get; init; }

    /// <summary>Neither trashed nor purged on the drive.</summary>
    public bool RemoteAlive => RemoteState == RemoteState.Present;

    /// <summary>The drive holds another revision than the one last synced.</summary>
    public bool RemoteChanged => SyncedRevision != Revision;

    /// <summary>Synced to a place on disk.</summary>
    public bool KnownToDisk => SyncedPath is not null;

    /// <summary>
    /// The drive's view of <paramref name="entry"/> over what was known of it: the local and synced
    /// sides carry over, and a content hash only while the revision stays the same.
    /// </summary>
    public static IndexedEntry FromRemote(DriveEntry entry, IndexedEntry? previous)
    {
        ArgumentNullException.ThrowIfNull(entry);
        return (previous ?? new IndexedEntry()) with
        {
            EntryId = entry.Id,
            ParentId = entry.ParentId,
            Name = entry.Name,
            Kind = entry.Kind,
            Size = entry.Size,
            Revision = entry.Revision,
            RemoteMTime = entry.MTime,
            VersionId = entry.CurrentVersionId ?? previous?.VersionId,
            ContentHash = previous?.Revision == entry.Revision ? previous.ContentHash : null,
            RemoteState = entry.TrashedAt is null ? RemoteState.Present : RemoteState.Trashed,
        };
    }
}
