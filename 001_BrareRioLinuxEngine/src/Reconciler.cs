using BrareRio.Core.Api;
using BrareRio.Core.Index;
using BrareRio.Linux.Engine.CloudFiles;

namespace BrareRio.Linux.Engine;

/// <summary>
/// The decision table of sync: what the disk shows at a path against what the index remembers
/// of the entry there, and which side moves. A local change is one the file's size or time show
/// and, when <paramref name="hashOf"/> can read it, its content confirms.
/// </summary>
/// <param name="hashOf">The content hash of a file on disk (as the index keeps hashes), or null when it cannot be read.</param>
/// <param name="identityOf">The entry a placeholder on disk names, if any.</param>
public sealed class Reconciler(Func<DiskItem, string?>? hashOf = null, Func<DiskItem, PlaceholderIdentity?>? identityOf = null)
{
    private static readonly SyncDecision Nothing = new(SyncAction.None);

    public SyncDecision Decide(DiskItem? disk, IndexedEntry? entry)
    {
        if (entry is null) return disk is null ? Nothing : new(SyncAction.QueueUpload);
        if (disk is null) return Missing(entry);
        // A folder where the index has a file, or the other way round.
        if (entry.Kind is EntryKind.Folder or EntryKind.Root != disk.IsDirectory) return new(SyncAction.Error, "kind_changed");
        return entry.KnownToDisk ? Known(disk, entry) : Unlaid(disk, entry);
    }

    /// <summary>Nothing on disk.</summary>
    private static SyncDecision Missing(IndexedEntry entry)
    {
        if (!entry.RemoteAlive) return new(SyncAction.Forget);
        // Not laid yet, or changed on the account since it was: the account's copy comes (back).
        if (!entry.KnownToDisk || entry.RemoteChanged) return new(SyncAction.MarkChanged);
        return new(SyncAction.QueueRemoteDelete);
    }

    /// <summary>Something on disk where the index has an entry never synced here.</summary>
    private SyncDecision Unlaid(DiskItem disk, IndexedEntry entry)
    {
        // The row stands for nothing any more; the disk's item is then new to the next pass.
        if (!entry.RemoteAlive) return new(SyncAction.Forget);
        if (disk.IsDirectory || identityOf?.Invoke(disk) is { } placed && placed.EntryId == entry.EntryId) return new(SyncAction.Adopt);
        // A placeholder that names nothing of ours is laid again.
        if (!disk.OnDisk) return new(SyncAction.MarkChanged);
        // The same content already here is taken as it is; other content under the name is set aside.
        return hashOf?.Invoke(disk) is { } hash && string.Equals(hash, entry.ContentHash, StringComparison.OrdinalIgnoreCase)
            ? new(SyncAction.Adopt)
            : new(SyncAction.Conflict);
    }

    /// <summary>Something on disk for an entry synced here.</summary>
    private SyncDecision Known(DiskItem disk, IndexedEntry entry)
    {
        // Found under another name than the one synced: moved or renamed here (the move tells the
        // account; one the account already made settles there).
        if (!string.Equals(disk.Path, entry.SyncedPath, StringComparison.OrdinalIgnoreCase))
            return new(entry.RemoteAlive ? SyncAction.QueueLocalMove : SyncAction.Forget);
        var stamped = !disk.IsDirectory && disk.OnDisk && Stamped(disk, entry);
        var hash = stamped ? hashOf?.Invoke(disk) : null;
        // Size or time moved but the content is what was synced: nothing changed here.
        var changed = stamped && !(hash is not null && string.Equals(hash, entry.SyncedHash, StringComparison.OrdinalIgnoreCase));
        if (!entry.RemoteAlive) return new(changed ? SyncAction.Forget : SyncAction.ApplyLocalDelete);
        if (entry.RemotePath is { Length: > 0 } remote && !string.Equals(remote, entry.SyncedPath, StringComparison.OrdinalIgnoreCase))
            return new(SyncAction.ApplyLocalMove);
        if (changed && entry.RemoteChanged)
        {
            // Both sides changed, unless both now hold the same content.
            return hash is not null && string.Equals(hash, entry.ContentHash, StringComparison.OrdinalIgnoreCase)
                ? new(SyncAction.Adopt)
                : new(SyncAction.Conflict);
        }
        if (changed) return new(hash is null ? SyncAction.ConfirmUpload : SyncAction.QueueUpload);
        // A change of case alone is realigned along with the account's changes; new stamps on the
        // same content are only taken in.
        if (entry.RemoteChanged || !string.Equals(disk.Path, entry.SyncedPath, StringComparison.Ordinal)) return new(SyncAction.MarkChanged);
        return stamped ? new(SyncAction.Adopt) : Nothing;
    }

    /// <summary>Whether the file's size or time (to the millisecond) differ from those synced.</summary>
    private static bool Stamped(DiskItem disk, IndexedEntry entry) =>
        disk.Size != entry.LocalSize
        || entry.LocalMTime is not { } synced
        || synced.UtcTicks / TimeSpan.TicksPerMillisecond != disk.MTime.ToUniversalTime().Ticks / TimeSpan.TicksPerMillisecond;
}
