using BrareRio.Core.Api;
using BrareRio.Core.Engine;
using BrareRio.Core.Index;

namespace BrareRio.Linux.Engine;

/// <summary>
/// The outcome of one settle, for the one sentence per account that states it.
///
/// <para>Each field is what actually happened to the entries that were waiting. An entry
/// restored is returned, one withdrawn is dismissed, and one whose deletion went through
/// is sent. One kept back because the deletion is too large is held. What is still put
/// aside is simply what remains waiting.</para>
/// </summary>
public readonly record struct GateReport
{
    public int Sent { get; init; }
    /// <summary>
    /// Held counts what Weigh walked, descendants included, so it can exceed the entries that were
    /// waiting. When the byte limit decides, it is the number of proven entries.
    /// </summary>
    public int Held { get; init; }
    public int Dismissed { get; init; }
    public int Returned { get; init; }
    public int Waiting { get; init; }
}

/// <summary>
/// Withholds a vanished entry's deletion until it is sure the vanishing is not the start of one.
/// </summary>
/// <remarks>
/// <para>When the event arrives, nothing has settled. The deletion is withheld until the
/// tree has been seen not to move, and it is then judged on what the tree shows at that
/// point.</para>
/// <para>Everything it withholds stays in the store. A process that exits loses only what it
/// was about to do, and the next scan returns each of those entries as an ordinary deletion,
/// which is checked again. Nothing is held more than once: a withheld entry is never enqueued.</para>
/// </remarks>
public sealed class DeletionGate : IDisposable
{
    /// <summary>How long before something withheld is looked at again. Three seconds.</summary>
    public static readonly TimeSpan Quiet = TimeSpan.FromSeconds(3);

    /// <summary>How long entries kept for later wait before they are looked at again.</summary>
    public static readonly TimeSpan Recheck = TimeSpan.FromSeconds(30);

    /// <summary>What <see cref="Weigh"/> returns when the bytes at stake alone are too many.</summary>
    private const int Heavy = -1;

    private readonly LocalIndex _index;
    private readonly PendingWork _work;
    private readonly DiskScanner _scanner;
    private readonly Reconciler _reconciler = new();
    private readonly Action _woke;
    private readonly Action _massive;
    private readonly Action<IReadOnlyList<Guid>>? _reconsider;
    private readonly Func<IReadOnlyCollection<Guid>?>? _held;
    private readonly Lock _gate = new();
    private readonly Lock _settling = new();
    /// <summary>
    /// These are fresh proposals on the quiet deadline. The value is the name seen with the event,
    /// or null.
    /// </summary>
    private readonly Dictionary<Guid, string?> _waiting = [];
    /// <summary>
    /// These are entries kept from an earlier settle, on the recheck deadline. An id is never in
    /// both maps.
    /// </summary>
    private readonly Dictionary<Guid, string?> _later = [];
    private readonly TimeSpan _quiet;
    private readonly TimeSpan _recheck;
    private readonly ITimer _timer;
    private bool _disposed;

    /// <summary>
    /// Creates the gate. <paramref name="quiet"/> replaces <see cref="Quiet"/>, in case a test
    /// needs it shorter.
    ///
    /// <para>A test does not wait out real time: <paramref name="clock"/> is the
    /// <see cref="TimeProvider"/> that drives the single timer. Entries kept for later wait
    /// <see cref="Recheck"/>, or the quiet when that is longer. There is one timer, not one
    /// per entry.</para>
    /// </summary>
    public DeletionGate(
        LocalIndex index,
        PendingWork work,
        DiskScanner scanner,
        Action? woke = null,
        Action? massive = null,
        TimeSpan? quiet = null,
        TimeProvider? clock = null,
        Action<IReadOnlyList<Guid>>? reconsider = null,
        Func<IReadOnlyCollection<Guid>?>? held = null)
    {
        _index = index;
        _work = work;
        _scanner = scanner;
        _woke = woke ?? (() => { });
        _massive = massive ?? (() => { });
        _reconsider = reconsider;
        _held = held;
        _quiet = quiet ?? Quiet;
        // The recheck is never shorter than the quiet, so the default 3 s gives 30 s, and a 60 s
        // quiet gives 60 s.
        _recheck = _quiet > Recheck ? _quiet : Recheck;
        // The timer is created disarmed. Only Propose and KeepForLater start it, always as a
        // one-shot.
        _timer = (clock ?? TimeProvider.System).CreateTimer(
            _ => Fire(), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
    }

    /// <summary>Entries withheld and still waiting.</summary>
    public int Waiting { get { lock (_gate) { return _waiting.Count + _later.Count; } } }

    /// <summary>
    /// Withholds this entry's deletion until the tree goes still.
    ///
    /// <para>A name rides along because of when its event arrives, which is not when the
    /// entry is read.</para>
    /// </summary>
    public void Propose(Guid entryId, string? seenAt = null)
    {
        lock (_gate)
        {
            if (_disposed) { return; }
            // A fresh name beats whatever was recorded for the entry before it.
            _waiting[entryId] = seenAt is { Length: > 0 }
                ? seenAt
                : _waiting.GetValueOrDefault(entryId) ?? _later.GetValueOrDefault(entryId);
            _later.Remove(entryId);
            // Each proposal pushes the deadline back, so a stream of vanishings postpones the
            // settle until the tree has been still for a whole quiet period.
            _timer.Change(_quiet, Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>Takes an entry out of the wait if it came back.</summary>
    public void Withdraw(Guid entryId)
    {
        // The timer is left running, and a settle that finds nothing returns at once.
        lock (_gate) { _waiting.Remove(entryId); _later.Remove(entryId); }
    }

    /// <summary>
    /// Decides the entries waiting, then says what became of each.
    ///
    /// <para>Safe to call without the timer ever firing. A second call finds nothing waiting
    /// and does nothing.</para>
    /// </summary>
    public GateReport Settle()
    {
        // One settle at a time.
        using (_settling.EnterScope())
        {
        Dictionary<Guid, string?> waiting;
        lock (_gate)
        {
            // The maps are copied and cleared under the lock, then judged outside it, so proposals
            // keep arriving while disk and index are read. A fresh proposal's name overwrites a
            // kept one.
            waiting = new Dictionary<Guid, string?>(_later);
            foreach (var (id, seenAt) in _waiting) { waiting[id] = seenAt; }
            _waiting.Clear();
            _later.Clear();
        }
        if (waiting.Count == 0) { return default; }

        // A tree that cannot be seen decides nothing, in either direction: every entry is
        // kept for the next settle and decided on what the tree shows then.
        if (!_scanner.RootPresent()) { KeepForLater(waiting); return new GateReport { Waiting = waiting.Count }; }

        // One in-flight snapshot serves every entry of this settle.
        var state = InFlight.Of(_index, _scanner);
        var heldIds = _held?.Invoke();
        // Entries in the held set leave the gate without being judged or kept, and are counted as
        // dismissed.
        var holding = heldIds is { Count: > 0 } ? heldIds.ToHashSet() : null;
        var proven = new List<IndexedEntry>();
        var returning = new List<Guid>();
        var waitingLonger = new Dictionary<Guid, string?>();
        foreach (var (entryId, seenAt) in waiting)
        {
            if (holding?.Contains(entryId) == true) { continue; }

            var verdict = Judge(entryId, seenAt, state, out var entry);
            if (verdict == Verdict.Later) { waitingLonger[entryId] = seenAt; continue; }
            if (verdict != Verdict.Proven || entry is null) { continue; }

            // The entry is judged as if nothing were on disk. Entries coming back (MarkChanged) go
            // to the reconsider callback instead of being deleted, and any action other than
            // QueueRemoteDelete or MarkChanged drops the entry.
            var action = _reconciler.Decide(null, entry).Action;
            if (action == SyncAction.MarkChanged) { returning.Add(entry.EntryId); continue; }
            if (action == SyncAction.QueueRemoteDelete) { proven.Add(entry); }
        }

        KeepForLater(waitingLonger);
        if (returning.Count > 0) { _reconsider?.Invoke(returning); }
        // Everything not sent, returned or kept counts here, so 10 waiting, 4 proven, 1 returning
        // and 2 kept leave 3 dismissed.
        var dismissed = waiting.Count - proven.Count - returning.Count - waitingLonger.Count;
        if (proven.Count == 0) { return new GateReport { Dismissed = dismissed, Returned = returning.Count, Waiting = waitingLonger.Count }; }

        // Too much at once: every entry is left alone and the user told.
        var held = Weigh(proven);
        // Over 500 entries or over a gigabyte of file bytes, nothing is enqueued, and the proven
        // entries are not put back into the wait either.
        if (held > SyncPlanner.MassCount || held == Heavy)
        {
            _massive();
            return new GateReport { Held = held == Heavy ? proven.Count : held, Dismissed = dismissed, Returned = returning.Count, Waiting = waitingLonger.Count };
        }

        // Nothing is sent while the tree is not there: a tree that is not there has not
        // moved, which is exactly what this gate takes for grounds to delete.
        if (!_scanner.RootPresent())
        {
            // Judging runs without the lock and takes time, so the root is checked again here.
            // Proven entries are kept under the names they were proposed with.
            var keep = proven.ToDictionary(e => e.EntryId, e => waiting[e.EntryId]);
            KeepForLater(keep);
            return new GateReport { Dismissed = dismissed, Returned = returning.Count, Waiting = waitingLonger.Count + keep.Count };
        }

        // Parents before their children, like every other pass.
        foreach (var entry in proven.OrderBy(e => e.SyncedPath.Length))
        {
            // Ordering by path length puts "a" before "a/b", since a child's path is longer than
            // its parent's. Any pending operation for the entry is cancelled first, so the delete
            // is the only one left for it.
            _work.Cancel(entry.EntryId);
            _work.Enqueue(OperationKind.Trash, entry.EntryId);
            _index.SetSyncState(entry.EntryId, SyncState.PendingUpload);
        }
        // This is woken once, after the whole batch is queued.
        _woke();
        return new GateReport { Sent = proven.Count, Dismissed = dismissed, Returned = returning.Count, Waiting = waitingLonger.Count };
        } // _settling
    }

    /// <summary>
    /// Stops everything and discards what is held. The process is going away, and nothing here
    /// is being lost: each entry will come back on the next scan.
    /// </summary>
    public void Dispose()
    {
        // After this, Propose and KeepForLater do nothing.
        lock (_gate) { _disposed = true; _waiting.Clear(); _later.Clear(); }
        _timer.Dispose();
    }

    private Verdict Judge(Guid id, string? seenAt, InFlight inFlight, out IndexedEntry? entry)
    {
        entry = null;
        var found = _index.Find(id);
        // An entry missing from the index, never synced, or already gone on the remote has nothing
        // to delete and is dropped.
        if (found is null || found.SyncedPath is not { Length: > 0 } || !found.RemoteAlive) { return Verdict.Dismissed; }
        var path = found.SyncedPath;

        // With a name from the event, that name is what is checked, and an excluded or occupied
        // name dismisses the entry. Without a name, the index path is checked, along with conflict
        // state and failed in-flight work on it.
        if (seenAt is not null
            ? _scanner.Exclusions.ExcludesPath(seenAt) || _scanner.Occupied(seenAt)
            : found.SyncState == SyncState.Conflict || _scanner.Exclusions.ExcludesPath(path) || inFlight.Failed(path))
        {
            return Verdict.Dismissed;
        }
        // A move still under way might carry the entry elsewhere, so the decision waits.
        if (seenAt is null && inFlight.Moving(path))
        {
            return Verdict.Later;
        }

        if (seenAt is null && _scanner.Occupied(path))
        {
            return Verdict.Dismissed;
        }
        // This applies with or without a name: a folder still being emptied is decided later.
        if (inFlight.Emptying(path))
        {
            return Verdict.Later;
        }
        if (inFlight.KeepsWhatTheDiskHas(found)) { return Verdict.Dismissed; }

        entry = found;
        return Verdict.Proven;
    }

    /// <summary>
    /// What the service is still waiting for, <em>on top of</em> what was already waiting.
    /// A name that arrived after the answer was given belongs to the next one.
    /// </summary>
    private void KeepForLater(Dictionary<Guid, string?> later)
    {
        if (later.Count == 0) { return; }
        lock (_gate)
        {
            if (_disposed) { return; }
            foreach (var (entryId, seenAt) in later)
            {
                // An id proposed again during the settle stays in _waiting with its fresher name
                // and shorter deadline.
                if (!_waiting.ContainsKey(entryId)) { _later[entryId] = seenAt; }
            }
            // Kept entries share one deadline. A new proposal in `_waiting` has already
            // set the timer to the quiet, which is not pushed back to the recheck.
            if (_waiting.Count == 0)
            {
                _timer.Change(_recheck, Timeout.InfiniteTimeSpan);
            }
        }
    }

    /// <summary>
    /// How many entries are about to be deleted at once. Stops at the cap rather than walking the
    /// rest of it: that is already too many for nobody to have decided on.
    /// </summary>
    private int Weigh(List<IndexedEntry> proven)
    {
        // seen stops an entry that is both proven and a descendant of another proven entry from
        // being counted twice.
        var seen = new HashSet<Guid>();
        var queue = new Queue<IndexedEntry>(proven);
        var bytes = 0L;
        while (queue.Count > 0)
        {
            var entry = queue.Dequeue();
            if (!seen.Add(entry.EntryId)) { continue; }
            if (entry.Kind == EntryKind.File)
            {
                // The limit is 1,073,741,824 bytes, and only files add to it.
                bytes += entry.Size;
                // More than a gigabyte at once is too much, whatever the number of entries.
                if (bytes > SyncPlanner.MassBytes) { return Heavy; }
            }
            // This returns 501 at most, the first count past the cap, which Settle's held > 500
            // test catches.
            if (seen.Count > SyncPlanner.MassCount) { return seen.Count; } // already too many
            if (entry.Kind != EntryKind.Folder) { continue; }
            // Only children known to disk are counted.
            foreach (var child in _index.Children(entry.EntryId)) { if (child.KnownToDisk) { queue.Enqueue(child); } }
        }
        return seen.Count;
    }

    /// <summary>
    /// The timer's callback. Nothing waits on it, so nothing it finds there can be reported
    /// to anybody — and a failure in here would end the host all the same.
    /// </summary>
    private void Fire()
    {
        // An exception escaping a timer callback ends the process, so everything but
        // OutOfMemoryException is caught. Only the type name is journaled, never the message.
        try { Settle(); }
        catch (Exception failure) when (failure is not OutOfMemoryException) { Journal.Note("suppression", failure.GetType().Name); }
    }

    private enum Verdict { Dismissed, Proven, Later }
}
