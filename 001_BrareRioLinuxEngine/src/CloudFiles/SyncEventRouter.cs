using System.Text.Json;
using BrareRio.Core.Index;

namespace BrareRio.Linux.Engine.CloudFiles;

// The two events that act on the account rather than on a local copy.
//
// Deletion is not applied here. A delete reported by the OS is not necessarily the
// user's intent, so it is proposed to the gate, which decides whether the account
// still agrees with it.
//
// Rename is queued directly: a move carries its destination with it.
//
// Kept apart from the platform connection: this logic is shared with the Linux FUSE
// driver, so it must not name a platform.
public sealed class SyncEventRouter : ISyncRootEvents
{
    private readonly LocalIndex  _index;
    private readonly PendingWork _work;
    private readonly DiskScanner _scanner;
    private readonly DeletionGate _deletions;
    private readonly Action?     _woke;

    public SyncEventRouter(LocalIndex index, PendingWork work, DiskScanner scanner,
        DeletionGate deletions, Action? woke = null)
    {
        _index     = index;
        _work      = work;
        _scanner   = scanner;
        _deletions = deletions;
        _woke      = woke;
    }

    public void Deleted(CallbackNotice notice)
    {
        ArgumentNullException.ThrowIfNull(notice);
        var entry = Resolve(notice);
        if (entry is null) return;                        // already gone, or never known
        _deletions.Propose(entry.EntryId, Normalise(notice.Path));
    }

    public void Renamed(CallbackNotice notice)
    {
        ArgumentNullException.ThrowIfNull(notice);
        var entry = Resolve(notice);
        // A rename with no destination is dropped without a proposal or a move.
        if (entry is null || string.IsNullOrEmpty(notice.TargetPath)) return;

        // A move out of the synced tree is a deletion as far as the account is concerned.
        var target = Normalise(notice.TargetPath);
        if (target.Length == 0)
        {
            _deletions.Propose(entry.EntryId, Normalise(notice.Path));
            return;
        }

        // A rename supersedes any deletion proposed for the entry.
        _deletions.Withdraw(entry.EntryId);
        // The payload carries the destination relative to the tree, never the OS path.
        var payload = JsonSerializer.Serialize(new WorkPayload { Target = target }, WorkJson.Default.WorkPayload);
        _work.Enqueue(OperationKind.Rename, entry.EntryId, payload);

        // The copy already stands where the user put it; mark it pending until the move
        // lands on the account.
        _index.SetSyncState(entry.EntryId, SyncState.PendingUpload);
        // Only a queued rename wakes the worker. Proposals and withdrawals go to the gate alone.
        _woke?.Invoke();
    }

    // Dehydrate only when the entry is in sync, still alive on the account, known to
    // disk, and unchanged on the account since.
    public bool MayDehydrate(CallbackNotice notice)
    {
        ArgumentNullException.ThrowIfNull(notice);
        var entry = Resolve(notice);
        // An entry that cannot be resolved is never dehydrated.
        return entry is not null
            && entry.SyncState is SyncState.Synced
            && entry.RemoteAlive
            && entry.KnownToDisk
            && !entry.RemoteChanged;
    }

    // Identity before path: the identity settles intent, the path is only where the OS
    // says the entry is now.
    private IndexedEntry? Resolve(CallbackNotice notice)
    {
        // An identity the index no longer holds falls back to the path.
        if (notice.Identity is { } id && _index.Find(id.EntryId) is { } fromIdentity)
            return fromIdentity;

        var path = Normalise(notice.Path);
        // A path outside the tree never matches. The synced path is tried before the remote one.
        return path.Length == 0
            ? null
            : _index.FindBySyncedPath(path) ?? _index.FindByRemotePath(path);
    }

    // The scanner owns the rule for relative paths; empty when outside the tree.
    private string Normalise(string path) => _scanner.Relativise(path) ?? string.Empty;
}
