/*
 * Plans and carries out one sync pass between a local folder and the local index. Sweep walks the
 * whole folder, Look checks named paths, and Reconsider revisits chosen ids plus those put off
 * earlier. Each builds an InFlight snapshot of queued work and a CaseTwins check, then sends pairs
 * of disk item and index entry through Act. Act asks the Reconciler for a decision and turns it
 * into queued work, index updates or disk writes. A per-pass Tally counts the outcomes and
 * collects entries whose disk work was busy. PutOffAgain moves those entries into the shared
 * _putOff map, which outlives the pass and is drained by Reconsider.
 */
using BrareRio.Core.Api;
using BrareRio.Core.Engine;
using BrareRio.Core.Index;
using BrareRio.Linux.Engine.CloudFiles;
using BrareRio.Core.Transfer;
using System.Buffers;
using System.Collections.Concurrent;
using System.Text.Json;
namespace BrareRio.Linux.Engine;
/// <summary>
/// Walks the synced folder, reconciles what it finds against the index, and acts on
/// every decision: work is queued, disk changes are applied, and what has gone missing
/// is either handed on or held for confirmation when there is too much of it.
/// </summary>
/// <remarks>
/// <para>Entries whose disk work was busy are put off and looked at again later
/// (see <see cref="PutOffFor"/>).</para>
/// </remarks>
public sealed class SyncPlanner
{
    private LocalIndex _index;
    private PendingWork _work;
    private DiskScanner _scanner;
    /// <summary>
    /// Both _disk and _deletions may be null. Act then counts disk-side decisions as incoming, and
    /// trashes missing entries directly instead of proposing them.
    /// </summary>
    private DiskWriter? _disk;
    private DeletionGate? _deletions;
    /// <summary>
    /// The two callbacks read _scanner.Root and _disk each time they are called: one hashes file
    /// content, the other reads a placeholder's identity.
    /// </summary>
    private readonly Reconciler _reconciler;
    /// <summary>
    /// Sweep holds the missing set only when it is strictly larger than MassCount entries or
    /// MassBytes of file sizes (1 GiB). So 500 entries proceed, while 501 are held.
    /// </summary>
    public const int MassCount = 500;
    public const long MassBytes = 1073741824L;
    /// <summary>
    /// This limit caps both the long-path list and the refused-name list in a report; the counts
    /// next to them stay exact.
    /// </summary>
    public const int LongPathsShown = 100;
    private readonly Func<DateTimeOffset> _now;
    /// <summary>
    /// Maps entry id to the time it was first put off. Later deferrals keep that first time, so the
    /// PutOffFor window is measured from the first one.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, DateTimeOffset> _putOff;
    public SyncPlanner(LocalIndex index, PendingWork work, DiskScanner scanner, DiskWriter? disk = null, DeletionGate? deletions = null, Func<DateTimeOffset>? now = null)
    {
        _index = index;
        _work = work;
        _scanner = scanner;
        _disk = disk;
        _deletions = deletions;
        _reconciler = new Reconciler(
            item => HashOf(_scanner.Root, item),
            item => IdentityOf(_disk, item));
        // The clock can be injected; without one, UTC now is used.
        _now = now ?? (() => DateTimeOffset.UtcNow);
        _putOff = new ConcurrentDictionary<Guid, DateTimeOffset>();
    }
    /// <summary>
    /// The selection of a full copy; what it leaves unchecked is never counted missing or deleted.
    /// </summary>
    public FullCopy.CopySelection? Unchecked
    {
        get;
        init;
    }
    /// <summary>
    /// How long an entry whose disk work was busy stays put off; past that a later pass lets it go.
    /// </summary>
    public static readonly TimeSpan PutOffFor = TimeSpan.FromMinutes(15);
    /// <summary>
    /// How many entries are put off right now.
    /// </summary>
    public int PutOff => _putOff.Count;
    /// <summary>
    /// No confirmations given, so a mass deletion is held as a whole.
    /// </summary>
    public PlanReport Sweep(CancellationToken cancellationToken = default)
    {
        return Sweep(null, cancellationToken);
    }
    /// <summary>
    /// The confirmed ids are ones already agreed to delete. They are left out of the mass check and
    /// trashed even when the rest is held.
    /// </summary>
    public PlanReport Sweep(IReadOnlyCollection<Guid>? confirmed, CancellationToken cancellationToken)
    {
        var tally = new Tally();
        // Case-insensitive, so a disk path that differs from the index only in letter case still
        // counts as seen.
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var acted = new HashSet<Guid>();
        var unreadable = new List<string>();
        // One snapshot of the exclusions serves the whole pass, including the leftover checks and
        // the deferred retries.
        var rules = _scanner.Exclusions.Snapshot();
        var liveNow = InFlight.Of(_index, _scanner);
        var twins = new CaseTwins(_index, _scanner, rules);
        // The scan adds folders it could not read to unreadable, and names it rejected to the
        // tally.
        foreach (var found in _scanner.Scan(unreadable, rules, tally.RefusedNames, cancellationToken))
        {
            seen.Add(found.Path);
            // When paths collide by case, every twin is skipped, but only the blocker itself
            // reports a refused name, so the conflict is listed once.
            if (twins.Refusing(found.Path) is { } blocker)
            {
                if (string.Equals(blocker, found.Path, StringComparison.Ordinal))
                {
                    tally.RefusedNames.Add(new RefusedName(CaseTwins.Shown(found.Path), "case_conflict"));
                }
                continue;
            }
            if (LongPath.IsBeyondComfortableLimit(_scanner.Root, found.Path)) { tally.Long(found.Path); }
            var known = Resolve(found.Path, found, liveNow);
            // Entries matched by another route than their synced path (agreed path, file id,
            // placeholder, remote path) are recorded so they are not also treated as leftovers.
            if (known is not null) { acted.Add(known.EntryId); }
            Act(found, known, tally, liveNow);
        }
        var leftovers = new List<IndexedEntry>();
        foreach (var entry in Tree(cancellationToken))
        {
            var synced = entry.SyncedPath;
            if (synced is null || seen.Contains(synced) || acted.Contains(entry.EntryId)) { continue; }
            // Leftovers are index entries neither seen nor acted on, kept only if they are not
            // excluded and not under an unreadable folder.
            if (Deleted(synced, unreadable, rules)) { leftovers.Add(entry); }
        }
        // Refreshed because Act during the walk queued new work.
        liveNow = InFlight.Of(_index, _scanner);
        var missing = new List<IndexedEntry>();
        var missingFolders = new HashSet<Guid>();
        // Shorter paths first, so a folder is decided before what is under it.
        foreach (var entry in leftovers.OrderBy(entry => entry.SyncedPath.Length))
        {
            // Re-read, since acting during the walk may have changed or removed the entry.
            var current = _index.Find(entry.EntryId);
            if (current is null || current.SyncState == SyncState.Conflict) { continue; }
            var path = current.SyncedPath;
            // Paths whose work failed, or that are occupied on disk again, are not counted
            // missing.
            if (path is null || liveNow.Failed(path) || _scanner.Occupied(path)) { continue; }
            if (Unchecked?.Excludes(current) ?? false) { continue; }
            // Under a folder already missing: it goes with that folder.
            var underMissing = current.ParentId is { } parent && missingFolders.Contains(parent);
            // Work that keeps the disk's version protects an entry, unless its folder is already
            // missing.
            if (!underMissing && liveNow.KeepsWhatTheDiskHas(current)) { continue; }
            // A move or emptying in progress explains the absence, so the entry goes to the
            // deletion gate instead of the count.
            if (liveNow.Moving(path) || liveNow.Emptying(path))
            {
                _deletions?.Propose(current.EntryId);
                continue;
            }
            missing.Add(current);
            if (current.Kind == EntryKind.Folder) { missingFolders.Add(current.EntryId); }
        }
        // The check runs only when something is missing, so a missing root costs nothing on an
        // otherwise clean pass.
        if (missing.Count > 0 && !_scanner.RootPresent())
        {
            // The whole root is gone, not what is in it: nothing is counted missing.
            PutOffAgain(tally);
            return tally.Freeze();
        }
        // Entries already confirmed are not held again.
        var shown = confirmed is { Count: > 0 } ? confirmed.ToHashSet() : null;
        // For example, 600 missing with 150 confirmed leaves 450 effective. That is under 500, so
        // if file bytes are also under the limit, all 600 are trashed below.
        var effective = shown is null ? missing : [.. missing.Where(e => !shown.Contains(e.EntryId))];
        var bytes = effective.Where(e => e.Kind == EntryKind.File).Sum(e => e.Size);
        // Held path: only confirmed entries are trashed. The rest come back in Held with their
        // file bytes, and nothing else is deleted.
        if (effective.Count > MassCount || bytes > MassBytes)
        {
            foreach (var entry in missing.Where(e => shown?.Contains(e.EntryId) ?? false))
            {
                // Passing weighed sends the entry straight to the trash, without proposing it one
                // by one.
                Act(null, entry, tally, liveNow, true);
            }
            var held = tally.Freeze() with
            {
                Held = [.. effective.Select(e => e.EntryId)],
                HeldBytes = bytes,
            };
            PutOffAgain(tally);
            return held;
        }
        foreach (var entry in missing)
        {
            Act(null, entry, tally, liveNow, true);
        }
        // Deferred entries get one more look, deepest first.
        foreach (var entry in tally.Take().OrderByDescending(e => (e.SyncedPath ?? string.Empty).Length))
        {
            var current = _index.Find(entry.EntryId);
            if (current is null) { continue; }
            if (rules.ExcludesPath(current.SyncedPath ?? string.Empty)) { continue; }
            Act(_scanner.Inspect(current.SyncedPath ?? string.Empty), current, tally, liveNow);
        }
        PutOffAgain(tally);
        return tally.Freeze();
    }
    /// <summary>
    /// Acts again on the given entries and on those put off before (see <see cref="PutOffFor"/>).
    /// </summary>
    public PlanReport Reconsider(IEnumerable<Guid> entryIds)
    {
        ArgumentNullException.ThrowIfNull(entryIds);
        var tally = new Tally();
        // Draining the shared map means an owed entry that is not deferred again this time is no
        // longer put off.
        var owe = TakePutOff();
        if (!_scanner.RootPresent())
        {
            // The root itself is gone: every entry stays put off until it is back.
            foreach (var gone in entryIds) { owe.TryAdd(gone, _now()); }
            KeepPutOff(owe);
            return tally.Freeze();
        }
        var liveNow = InFlight.Of(_index, _scanner);
        var twins = new CaseTwins(_index, _scanner, _scanner.Exclusions);
        // Given ids and owed ids are merged and deduplicated, so each entry is acted on at most
        // once. Owed entries skipped below, as gone or excluded, are dropped.
        var owed = entryIds.Concat(owe.Keys);
        foreach (var id in owed.Distinct())
        {
            var entry = _index.Find(id);
            if (entry is not { SyncedPath: { Length: > 0 } synced }) { continue; }
            if (_scanner.Exclusions.ExcludesPath(synced) || twins.Refusing(synced) is not null) { continue; }
            Act(_scanner.Inspect(synced), entry, tally, liveNow);
        }
        // Passing owe keeps first times: put off at minute 0 and deferred at minute 10, the entry
        // stays with minute 0. Deferred again at minute 16, it is dropped.
        PutOffAgain(tally, owe);
        return tally.Freeze();
    }
    /// <summary>
    /// Acts on the given relative paths right away, without a walk of the whole folder.
    /// </summary>
    public PlanReport Look(IEnumerable<string> relativePaths)
    {
        ArgumentNullException.ThrowIfNull(relativePaths);
        var tally = new Tally();
        // With the root missing nothing is examined and the report is empty.
        if (!_scanner.RootPresent()) { return tally.Freeze(); }
        var liveNow = InFlight.Of(_index, _scanner);
        var twins = new CaseTwins(_index, _scanner, _scanner.Exclusions);
        foreach (var asked in relativePaths)
        {
            // Empty and excluded paths are skipped before any disk access.
            if (asked.Length == 0 || _scanner.Exclusions.ExcludesPath(asked)) { continue; }
            var path = asked;
            var found = _scanner.Inspect(path);
            if (found is null)
            {
                // Not on disk under this spelling: look under the one the index has.
                if (_index.FindBySyncedPath(path) is { SyncedPath: { Length: > 0 } moved } && !string.Equals(moved, path, StringComparison.Ordinal))
                {
                    path = moved;
                    found = _scanner.Inspect(path);
                }
            }
            if (twins.Refusing(path) is { } blocker)
            {
                if (string.Equals(blocker, path, StringComparison.Ordinal))
                {
                    tally.RefusedNames.Add(new RefusedName(CaseTwins.Shown(path), "case_conflict"));
                }
                continue;
            }
            // The report gets no refused-name entries from the scanner here; only case twins add
            // them.
            Act(found, Resolve(path, found, liveNow), tally, liveNow);
        }
        PutOffAgain(tally);
        return tally.Freeze();
    }
    /// <summary>
    /// The weighed flag is set only by Sweep for entries already counted as a whole, so deletions
    /// skip the gate.
    /// </summary>
    private void Act(DiskItem? diskItem, IndexedEntry? entry, Tally tally, InFlight inFlight, bool weighed = false)
    {
        // Every call counts as examined, including recursive ones after a local move.
        tally.Examined();
        var decision = _reconciler.Decide(diskItem, entry);
        // What the copy selection leaves unchecked is never deleted.
        if (decision.Action == SyncAction.QueueRemoteDelete && entry is not null
            && (Unchecked?.Excludes(entry) ?? false))
        {
            return;
        }
        switch (decision.Action)
        {
            case SyncAction.QueueUpload:
            case SyncAction.ConfirmUpload:
            {
                if (diskItem is null) { break; }
                // A folder becomes a create-folder operation, a file an upload; the payload
                // carries the disk path.
                Queue(diskItem.IsDirectory ? OperationKind.CreateFolder : OperationKind.Upload, entry, At(diskItem.Path), tally);
                break;
            }
            case SyncAction.QueueRemoteRename:
            {
                if (diskItem is null) { break; }
                Queue(OperationKind.Rename, entry, At(diskItem.Path), tally);
                break;
            }
            case SyncAction.QueueRemoteDelete:
                // Weighed already: the walk decided on these as a whole.
                if (entry is not null && weighed)
                {
                    // Trash needs no payload beyond an empty JSON object.
                    Queue(OperationKind.Trash, entry, "{}", tally);
                    break;
                }
                // With a deletion gate, single deletions are only proposed and wait there.
                if (entry is not null && _deletions is not null)
                {
                    _deletions.Propose(entry.EntryId);
                    break;
                }
                if (entry is not null)
                {
                    var gonePath = entry.SyncedPath;
                    // Without a gate, the entry is trashed only when no queued work explains or
                    // empties its path, nothing occupies it, the root exists and no work keeps the
                    // disk's version.
                    if (gonePath is not null
                        && !inFlight.Explains(gonePath)
                        && !inFlight.Emptying(gonePath)
                        && !_scanner.Occupied(gonePath))
                    {
                        if (_scanner.RootPresent())
                        {
                            if (inFlight.KeepsWhatTheDiskHas(entry)) { break; }
                            Queue(OperationKind.Trash, entry, "{}", tally);
                        }
                    }
                }
                break;
            case SyncAction.QueueLocalMove:
            {
                if (diskItem is null || entry is null) { break; }
                // Back on disk: a pending deletion of it no longer applies.
                _deletions?.Withdraw(entry.EntryId);
                // The payload carries the new disk path as the move target.
                Queue(OperationKind.Move, entry, To(diskItem.Path), tally);
                break;
            }
            case SyncAction.Adopt:
                if (entry is null) { break; }
                Adopt(diskItem, entry);
                tally.Adopted();
                break;
            case SyncAction.Forget:
                if (entry is null) { break; }
                // Queued work is cancelled before the entry leaves the index, so nothing runs for
                // a forgotten id.
                _work.Cancel(entry.EntryId);
                _index.Forget(entry.EntryId);
                tally.Forgotten();
                break;
            case SyncAction.Conflict:
                if (entry is null) { break; }
                // Queued work for this entry no longer applies; the disk keeps its copy apart.
                _work.Cancel(entry.EntryId);
                if (_disk is not null && diskItem is not null)
                {
                    // The writer keeps the disk copy apart; its outcome decides how the tally
                    // counts it.
                    Apply(_disk.Separate(entry, diskItem), entry, tally);
                    break;
                }
                // Without a writer, or with nothing on disk, the entry is only marked in conflict.
                _index.SetSyncState(entry.EntryId, SyncState.Conflict, "conflict");
                tally.Conflict();
                break;
            case SyncAction.Error:
                if (entry is null) { break; }
                _index.SetSyncState(entry.EntryId, SyncState.Error, decision.ErrorCode);
                // Errors are counted with conflicts; the reconciler's code is stored on the entry.
                tally.Conflict();
                break;
            case SyncAction.MarkChanged:
                // Gone from disk while its own work is still running: looked at again later.
                if (diskItem is null && entry is not null && entry.KnownToDisk && inFlight.Explains(entry.SyncedPath))
                {
                    tally.Deferred(entry);
                    break;
                }
                if (_disk is not null && entry is not null && entry.KnownToDisk)
                {
                    // If the disk has it under another path, the index is moved there first, so
                    // the refresh acts on where it actually is.
                    var target = diskItem is not null && !string.Equals(diskItem.Path, entry.SyncedPath, StringComparison.Ordinal)
                        ? Realign(entry, diskItem.Path)
                        : entry;
                    Apply(_disk.Refresh(target), target, tally);
                    break;
                }
                // A file whose data is not on disk: written again.
                if (_disk is not null && entry is not null && diskItem is not null && !diskItem.IsDirectory && !diskItem.OnDisk)
                {
                    Apply(_disk.Rewrite(entry, diskItem.Path), entry, tally);
                    break;
                }
                tally.Incoming();
                break;
            case SyncAction.ApplyLocalMove:
            {
                if (_disk is null || entry is null) { tally.Incoming(); break; }
                // The folder's children are untangled before the move, so their queued moves do
                // not fight it.
                Untangle(_disk, entry, inFlight);
                var moved = _disk.Move(entry);
                Apply(moved, entry, tally);
                // Moved, but changed remotely as well: looked at again under its new name.
                if (moved != DiskOutcome.Done) { break; }
                if (_index.Find(entry.EntryId) is not { RemoteChanged: true, SyncedPath: { Length: > 0 } fresh } current)
                {
                    break;
                }
                // This recursion is bounded by the re-read: a second pass sees the entry at its
                // new path.
                Act(_scanner.Inspect(fresh), current, tally, inFlight);
                break;
            }
            case SyncAction.ApplyLocalDelete:
            {
                if (_disk is null || entry is null) { tally.Incoming(); break; }
                Apply(_disk.Remove(entry), entry, tally);
                break;
            }
        }
    }
    // Disk writes are counted by what the disk said.
    private static void Apply(DiskOutcome outcome, IndexedEntry entry, Tally tally)
    {
        switch (outcome)
        {
            case DiskOutcome.Done: tally.Incoming(); break;
            case DiskOutcome.Busy: tally.Deferred(entry); break;
            default: tally.Conflict(); break;
        }
    }
    private Dictionary<Guid, DateTimeOffset> TakePutOff()
    {
        var taken = new Dictionary<Guid, DateTimeOffset>();
        foreach (var id in _putOff.Keys)
        {
            // Removing key by key means an id added during the drain is either taken here or stays
            // in the map.
            if (_putOff.TryRemove(id,out var asked)) { taken[id] = asked; }
        }
        return taken;
    }
    private void KeepPutOff(Dictionary<Guid, DateTimeOffset> taken)
    {
        // TryAdd leaves alone any id put off again meanwhile.
        foreach (var (id,asked) in taken) { _putOff.TryAdd(id,asked); }
    }
    /// <summary>
    /// Drains the tally's deferred list. Without asked, new ids get the current time and existing
    /// ids keep theirs. With asked, owed ids keep their first time while inside PutOffFor and are
    /// dropped after it.
    /// </summary>
    private void PutOffAgain(Tally tally, Dictionary<Guid, DateTimeOffset>? asked = null)
    {
        var now = _now();
        foreach (var entry in tally.Take())
        {
            if (asked is not null && asked.TryGetValue(entry.EntryId, out var at)) { if (now - at < PutOffFor) { _putOff[entry.EntryId] = at; } }
            else { _putOff.TryAdd(entry.EntryId, now); }
        }
    }
    /// <summary>
    /// The work is always queued and counted, but the entry is marked queued only while its work is
    /// not failing; the postponement value goes with that state.
    /// </summary>
    private void Queue(OperationKind kind, IndexedEntry? entry, string? payload, Tally tally)
    {
        _work.Enqueue(kind,entry?.EntryId, payload);
        if (entry is not null && !_work.Failing(entry.EntryId))
        {
            _index.SetSyncState(entry.EntryId, SyncState.Queued, _work.Postponed(entry.EntryId));
        }
        tally.Queued();
    }
    /// <summary>
    /// Marks an entry synced where it was found on disk, or where the index already has it.
    /// A folder's children follow it to the new path.
    /// </summary>
    private void Adopt(DiskItem? found, IndexedEntry entry)
    {
        // The target path falls back from the disk path to the synced path, then the remote path,
        // then the bare name.
        var target = found?.Path ?? entry.SyncedPath ?? entry.RemotePath ?? entry.Name;
        _index.MarkSynced(
            entry.EntryId,
            entry.Revision,
            entry.ContentHash,
            target,
            entry.LocalFileId ?? (found is null ? null : _scanner.IdentityOf(target)),
            found?.MTime ?? entry.LocalMTime,
            found is { IsDirectory: false } ? found.Size : entry.LocalSize);
        // The entry still holds its old synced path, so the folder's children are rebased from old
        // to new.
        if (entry.Kind == EntryKind.Folder && entry.SyncedPath is { Length: > 0 } synced && target.Length > 0)
        {
            _index.RebaseSynced(synced, target);
        }
    }
    /// <summary>
    /// Moves only the recorded path: synced revision, hash and local details stay, falling back to
    /// the current revision when none was synced. Returns the re-read entry, or the old object if
    /// the entry has vanished.
    /// </summary>
    private IndexedEntry Realign(IndexedEntry entry, string path)
    {
        _index.MarkSynced(
            entry.EntryId,
            entry.SyncedRevision ?? entry.Revision,
            entry.SyncedHash,
            path,
            entry.LocalFileId,
            entry.LocalMTime,
            entry.LocalSize);
        if (entry.Kind == EntryKind.Folder && entry.SyncedPath is { Length: > 0 } synced)
        {
            _index.RebaseSynced(synced, path);
        }
        return _index.Find(entry.EntryId) ?? entry;
    }
    /// <summary>
    /// Matches a disk path to an entry in a fixed order: synced path, the path agreed by in-flight
    /// work, the local file id for files, the placeholder's own id, and finally the remote path.
    /// The first hit wins.
    /// </summary>
    private IndexedEntry? Resolve(string relativePath, DiskItem? found, InFlight inFlight)
    {
        var direct = _index.FindBySyncedPath(relativePath);
        if (direct is not null)
        {
            return direct;
        }
        var agreed = inFlight.AgreedPathOf(relativePath);
        if (agreed is not null)
        {
            var hit = _index.FindBySyncedPath(agreed);
            if (hit is not null)
            {
                return hit;
            }
        }
        if (found is not null && !found.IsDirectory)
        {
            var fileId = _scanner.IdentityOf(relativePath);
            if (fileId is not null)
            {
                var byFileId = _index.FindByLocalFileId(fileId);
                if (byFileId is not null)
                {
                    return byFileId;
                }
            }
        }
        // A placeholder names its entry; that entry is claimed only when its own
        // synced path is elsewhere and no longer taken on disk.
        if (found is not null)
        {
            // The claim is refused when the entry's synced path is the same path, ignoring case,
            // or something still occupies it.
            if (_disk?.IdentityOf(relativePath) is { } identity
                && _index.Find(identity.EntryId) is { SyncedPath: { Length: > 0 } synced } placed
                && !string.Equals(synced, relativePath, StringComparison.OrdinalIgnoreCase)
                && !_scanner.Occupied(synced))
            {
                return placed;
            }
        }
        return _index.FindByRemotePath(relativePath);
    }
    /// <summary>
    /// An empty unreadable path stands for the root, so nothing counts as deleted. With Docs
    /// unreadable, Docs\a.txt is not deleted.
    /// </summary>
    private static bool Deleted(string path, IReadOnlyCollection<string> unreadable, SyncExclusions rules)
    {
        if (rules.ExcludesPath(path)) { return false; }
        foreach (var parent in unreadable)
        {
            if (parent.Length == 0 || path.StartsWith(parent + "\\", StringComparison.OrdinalIgnoreCase)) { return false; }
        }
        return true;
    }
    /// <summary>
    /// Walks the index breadth-first from the entries with no parent. Root entries are descended
    /// into but not returned; cancellation is checked for each folder.
    /// </summary>
    private IEnumerable<IndexedEntry> Tree(CancellationToken cancellationToken)
    {
        var folders = new Queue<Guid?>();
        folders.Enqueue(null);
        while (folders.Count > 0)
        {
            cancellationToken.ThrowIfCancellationRequested();
            foreach (var child in _index.Children(folders.Dequeue()))
            {
                if (child.Kind is EntryKind.Root or EntryKind.Folder)
                {
                    folders.Enqueue(child.EntryId);
                }
                if (child.Kind != EntryKind.Root)
                {
                    yield return child;
                }
            }
        }
    }
    /// <summary>
    /// Before a folder is moved back on disk, puts back the children whose queued moves took
    /// them out of it, and drops those moves along with the ones queued under where they had gone.
    /// </summary>
    private void Untangle(DiskWriter writer, IndexedEntry entry, InFlight inFlight)
    {
        // Works only when the entry has a synced path and a remote path, the remote parent exists
        // and that parent is not occupied on disk.
        if (entry.SyncedPath is not { Length: > 0 } synced
            || entry.RemotePath is not { Length: > 0 } remote
            || IndexPaths.Parent(remote) is not { Length: > 0 } path
            || _scanner.Occupied(path))
        {
            return;
        }
        // The moves are copied to a list first because putting children back changes the index.
        foreach (var (childId,from,to) in inFlight.MovesInto(synced).ToList())
        {
            // Only children that moved out from under the parent and were actually put back have
            // their moves dropped.
            if (!InFlight.Under(path, from) || _index.Find(childId) is not { } child || writer.PutBack(child, to) != DiskOutcome.Done) { continue; }
            QueuedMoves.Drop(_index, childId);
            foreach (var (nestedId, _, _) in inFlight.MovesInto(to).ToList())
            {
                QueuedMoves.Drop(_index, nestedId);
                // Moves queued under where the child had gone are dropped too, and those entries
                // are marked synced.
                _index.SetSyncState(nestedId, SyncState.Synced);
            }
        }
    }
    /// <summary>
    /// A work payload with only the path set; To sets only the target.
    /// </summary>
    private static string At(string path)
        => JsonSerializer.Serialize(new WorkPayload { Path = path }, WorkJson.Default.WorkPayload);
    private static string To(string path)
        => JsonSerializer.Serialize(new WorkPayload { Target = path }, WorkJson.Default.WorkPayload);
    /// <summary>
    /// Null when there is no writer or the path has no placeholder identity.
    /// </summary>
    private static PlaceholderIdentity? IdentityOf(DiskWriter? disk, DiskItem item)
    {
        if (disk?.IdentityOf(item.Path) is not { } found) { return null; }
        return new PlaceholderIdentity(found.EntryId, found.VersionId);
    }
    /// <summary>
    /// Returns the lowercase hex content hash, or null for folders, for files with no data on disk,
    /// and when the file cannot be read.
    /// </summary>
    private static string? HashOf(string root, DiskItem item)
    {
        if (item.IsDirectory || !item.OnDisk) { return null; }
        // One pooled 1 MiB buffer is reused for the whole file and returned in the finally block.
        var buffer = ArrayPool<byte>.Shared.Rent(1024 * 1024);
        try
        {
            using var stream = new FileStream(LongPath.Under(root, item.Path), new FileStreamOptions
            {
                Mode = FileMode.Open,
                Access = FileAccess.Read,
                Share = FileShare.ReadWrite | FileShare.Delete,
                Options = FileOptions.SequentialScan,
            });
            using var hasher = new ContentHash();
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                hasher.Append(buffer.AsSpan(0, read));
            }
            return Convert.ToHexString(hasher.GetHash()).ToLowerInvariant();
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            return null;
        }
        finally
        {
            ArrayPool<byte>.Shared.Return(buffer);
        }
    }
    /// <summary>
    /// Counts what one pass did, and keeps the entries it had to defer.
    /// </summary>
    private sealed class Tally
    {
        /// <summary>
        /// Filled by the scanner and by the case-twin checks; the report lists at most
        /// LongPathsShown of them.
        /// </summary>
        public List<RefusedName> RefusedNames { get; } = [];
        private int _examined;
        private int _queued;
        private int _adopted;
        private int _forgotten;
        private int _conflicts;
        private int _incoming;
        private int _long;
        public void Examined() { _examined++; }
        public void Queued() { _queued++; }
        public void Adopted() { _adopted++; }
        public void Forgotten() { _forgotten++; }
        public void Conflict() { _conflicts++; }
        public void Incoming() { _incoming++; }
        public void Deferred(IndexedEntry entry) { _deferred.Add(entry); }
        public void Long(string path)
        {
            // Every long path is counted, but only the first 100 are kept, so the 101st adds to
            // the count only.
            if (_long++ < LongPathsShown) { _longPaths.Add(path); }
        }
        /// <summary>
        /// Returns the deferred entries and clears them, so each is handed out once.
        /// </summary>
        public IndexedEntry[] Take()
        {
            var held = _deferred.ToArray();
            _deferred.Clear();
            return held;
        }
        /// <summary>
        /// Held is always empty here; the mass-deletion branch of Sweep fills it with a copy.
        /// </summary>
        public PlanReport Freeze() => new()
        {
            Examined = _examined,
            Queued = _queued,
            Adopted = _adopted,
            Forgotten = _forgotten,
            Conflicts = _conflicts,
            Incoming = _incoming,
            Held = [],
            LongPaths = _longPaths.ToArray(),
            LongPathCount = _long,
            RefusedNames = RefusedNames.Take(LongPathsShown).ToArray(),
            RefusedNameCount = RefusedNames.Count,
        };
        private readonly List<IndexedEntry> _deferred = [];
        private readonly List<string> _longPaths = [];
    }
}
