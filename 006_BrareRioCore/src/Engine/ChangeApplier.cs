using BrareRio.Core.Api;
using BrareRio.Core.Index;

namespace BrareRio.Core.Engine;

/// <summary>Folds a page of the remote's changelog into the local index.</summary>
public sealed class ChangeApplier(LocalIndex index)
{
    /// <summary>
    /// System-state key holding the resynchronisation progress. It exists only while a
    /// re-walk of the remote is in flight, so a crash part-way through is found again
    /// rather than mistaken for a finished index.
    /// </summary>
    public const string ResyncKey = "resync";

    /// <summary>A plain re-walk the daemon chose to take.</summary>
    public const string SnapshotMode = "snapshot";

    /// <summary>A re-walk required because the catalogue was restored from a backup.</summary>
    public const string RestoredMode = "restored";

    /// <summary>
    /// The cursor that was being followed when a plain re-walk began.
    /// </summary>
    public const string ProbeKey = "resync_probe";

    /// <summary>
    /// Set to a fresh identifier once the re-walk that follows a restored catalogue has
    /// finished.
    /// </summary>
    public const string RestoredKey = "catalogue_restored";

    /// <summary>
    /// Local paths recorded so the next sweep looks at them again. Empty once the sweep
    /// has taken them.
    /// </summary>
    public const string LooseKey = "restore_loose";

    /// <summary>
    /// Set by StillRefused and by Begin. Once true, RefusedCursor stays null for the life of this
    /// instance, whatever the stored state says.
    /// </summary>
    private bool _confirmed;
    /// <summary>
    /// Identifiers mentioned by the pages of the current re-walk. It is null outside a re-walk, so
    /// the Add on each upsert does nothing there.
    /// </summary>
    private HashSet<Guid>? _seen;

    /// <summary>The identifiers that were known before the re-walk started.</summary>
    private HashSet<Guid>? _before;

    private readonly List<Guid> _released = [];

    /// <summary>Every identifier released by a re-walk after a restore.</summary>
    public IReadOnlyList<Guid> Released => _released;

    /// <summary>
    /// The outcome of the last completed re-walk after a restored catalogue.
    /// </summary>
    public RestoreOutcome? Restored { get; private set; }

    /// <summary>
    /// How many files a re-walk after a restore found with content differing from what
    /// was last synced, and so had their local location cleared.
    /// </summary>
    private int _reopened;

    /// <summary>True while the records below may not be removed.</summary>
    public bool NonDestructive =>
        string.Equals(index.GetState(ResyncKey), RestoredMode, StringComparison.Ordinal);

    /// <summary>
    /// The cursor recorded when a plain re-walk began, while that rejection has not been
    /// confirmed and no new cursor has been taken; otherwise <see langword="null"/>.
    /// </summary>
    public string? RefusedCursor =>
        _confirmed || index.Cursor is not null
            || !string.Equals(index.GetState(ResyncKey), SnapshotMode, StringComparison.Ordinal)
            ? null
            : index.GetState(ProbeKey);

    /// <summary>Records that the server has now rejected the current cursor twice.</summary>
    public void StillRefused() => _confirmed = true;

    /// <param name="page">A page obtained by following the cursor recorded by the index.</param>
    public ApplyResult Apply(ChangePage page)
    {
        ArgumentNullException.ThrowIfNull(page);

        var touched = new List<Guid>();
        var trashed = new List<Guid>();
        var unknown = new List<Guid>();
        var loose = new List<string>();
        IReadOnlyList<Guid> released = [];
        int upserted = 0, gone = 0, forgotten = 0;
        bool resynchronised = false;

        bool inProgress = index.GetState(ResyncKey) is not null;

        bool restoredMode =
            string.Equals(index.GetState(ResyncKey), RestoredMode, StringComparison.Ordinal);

        // The first page of a re-walk applied by this instance takes the snapshot of known
        // identifiers. A process that restarts mid-walk rebuilds it from the index as the index
        // stands then.
        if (inProgress && _seen is null)
        {
            _seen = [];

            var before = new HashSet<Guid>();
            foreach (var id in index.EntryIds())
            {
                before.Add(id);
            }

            _before = before;
            _reopened = 0;
        }

        using var transaction = index.Begin();

        foreach (var change in page.Changes)
        {
            switch (change.Kind)
            {
                case ChangeKind.Upserted:
                {
                    var entry = change.Entry;
                    if (entry is null)
                    {
                        // Malformed: an upsert without an entry carries nothing to apply.
                        // Dropping it would lose the change permanently, since the cursor
                        // still advances past it, so it is treated as a vanish.
                        (int g, int f) = Remove(change.EntryId, RemoteState.Purged, touched, trashed);
                        gone += g;
                        forgotten += f;
                        continue;
                    }

                    var previous = index.Find(entry.Id);
                    var row = IndexedEntry.FromRemote(entry, previous);

                    // An unsyncable entry becomes ordinary again once the remote gives it
                    // a different parent or name.
                    if (previous is { SyncState: SyncState.Unsyncable } &&
                        (previous.ParentId != entry.ParentId ||
                         !string.Equals(previous.Name, entry.Name, StringComparison.Ordinal)))
                    {
                        row = row with { SyncState = SyncState.Synced, ErrorCode = null };
                    }

                    // After a restore, a file whose content differs from what was last
                    // synced loses its local location, and its path is kept for the next
                    // sweep.
                    if (restoredMode && Reopens(previous, row))
                    {
                        // Reopens only returns true when previous is known to disk and has a
                        // non-empty synced path, so both dereferences hold here.
                        loose.Add(previous!.SyncedPath!);
                        row = row with
                        {
                            SyncedRevision = null, SyncedHash = null,
                            SyncedPath = null, LocalFileId = null,
                            LocalMTime = null, LocalSize = null,
                        };
                        _reopened++;
                    }

                    index.Put(row);
                    upserted++;

                    // Only upserts count as mentions. A trashed or purged change during a re-walk
                    // leaves the identifier unmentioned, and Remove handles it directly.
                    _seen?.Add(entry.Id);

                    // Only entries that exist on the local disk should be re-examined for
                    // rename or move detection. Files still existing only in the remote
                    // index cannot have been renamed locally.
                    if (previous?.KnownToDisk is true)
                    {
                        touched.Add(entry.Id);
                    }

                    // An entry that already has a remote path needs its path repaired only
                    // when it was moved or renamed.
                    if (previous?.RemotePath is not null)
                    {
                        bool movedAway = previous.ParentId != entry.ParentId
                                      || !string.Equals(previous.Name, entry.Name, StringComparison.Ordinal);
                        if (!movedAway)
                        {
                            // This continues the foreach, skipping unknown.Add. An entry that
                            // keeps its parent and name keeps its stored path.
                            continue;
                        }
                    }

                    unknown.Add(entry.Id);
                    break;
                }

                case ChangeKind.Trashed:
                case ChangeKind.Purged:
                {
                    var state = change.Kind == ChangeKind.Trashed
                        ? RemoteState.Trashed
                        : RemoteState.Purged;

                    (int g, int f) = Remove(change.EntryId, state, touched, trashed);
                    gone += g;
                    forgotten += f;
                    break;
                }
            }
        }

        // Paths are repaired only for the entries this page added, moved or renamed.
        index.RepairPaths(unknown);

        bool complete = !page.HasMore;

        // Outside a re-walk the cursor follows each page; during one it is recorded only
        // once the last page is in.
        if (!inProgress)
        {
            index.Cursor = page.Cursor;
        }
        else if (complete)
        {
            // Last page: anything the server never mentioned this time is gone.
            var unmentioned = _before!.Where(id => !_seen!.Contains(id)).ToList();

            if (restoredMode)
            {
                // After a restore the unmentioned records are released rather than marked
                // gone, and the local paths of their files are kept for the next sweep.
                (int kept, released) = Release(unmentioned, loose);

                _released.AddRange(released);

                Restored = new RestoreOutcome(kept, _reopened);
                // A fresh value on every completion lets a reader see that a newer restore re-walk
                // finished, even when the counts are the same.
                index.SetState(RestoredKey, Guid.NewGuid().ToString("N"));
            }
            else
            {
                foreach (var id in unmentioned)
                {
                    var entry = index.Find(id);

                    // Entries already marked gone are skipped, so a re-walk never reports the same
                    // removal twice.
                    if (entry is not null && entry.RemoteAlive)
                    {
                        (int g, int f) = Remove(id, RemoteState.Purged, touched, trashed);
                        gone += g;
                        forgotten += f;
                    }
                }
            }

            index.Cursor = page.Cursor;
            // The cursor, the end of the re-walk and the cleared probe commit in one transaction.
            // A crash leaves either all of them or none.
            index.SetState(ResyncKey, null);

            // The re-walk is over, so neither its marker nor the recorded cursor survives it.
            index.SetState(ProbeKey, null);
            _seen = null;
            _before = null;
            resynchronised = true;
        }

        // Runs before Commit, so the recorded paths persist only together with the index changes
        // that produced them.
        Loosen(loose);

        transaction.Commit();

        // Released stays empty except on the last page of a re-walk after a restore.
        return new ApplyResult(upserted, gone, forgotten, page.Cursor, page.HasMore){Touched = touched, Trashed = trashed, Released = released, Resynchronised = resynchronised};
    }

    /// <summary>
    /// True when a file known to the local disk, with a synced hash and path, arrives with
    /// content whose hash differs from the one last synced.
    /// </summary>
    private static bool Reopens(IndexedEntry? previous, IndexedEntry? row) =>
        previous?.KnownToDisk is true
        && previous.Kind is EntryKind.File
        && previous.SyncedHash is { } syncedHash
        && previous.SyncedPath is { Length: > 0 }
        && row is { Kind: EntryKind.File, ContentHash: { } remoteHash }
        && !string.Equals(remoteHash, syncedHash, StringComparison.OrdinalIgnoreCase);

    private (int Kept, List<Guid> Released) Release(
        List<Guid> unmentioned, List<string> loose)
    {
        var entries = unmentioned
            .Select(index.Find)
            .OfType<IndexedEntry>()
            .ToList();

        foreach (var entry in entries)
        {
            index.Forget(entry.EntryId);
        }

        // The local paths of released files are kept for the next sweep.
        loose.AddRange(entries.Where(r => r is { KnownToDisk: true, Kind: EntryKind.File }
                                          && r.SyncedPath is { Length: > 0 })
                              .Select(r => r.SyncedPath!));

        // Kept counts every released record known to disk, folders included. Identifiers with no
        // record are dropped by OfType and appear in neither list.
        return (entries.Count(r => r.KnownToDisk),
                entries.ConvertAll(r => r.EntryId));
    }

    /// <summary>
    /// Records paths for the next sweep while deleting nothing. Only ever called from
    /// <see cref="Apply"/>, already inside the transaction it opened.
    /// </summary>
    private void Loosen(List<string> paths)
    {
        if (paths.Count == 0)
        {
            return;
        }

        var all = new List<string>(ReadLoose(index));
        all.AddRange(paths);

        index.SetState(LooseKey, System.Text.Json.JsonSerializer.Serialize(
            all.Distinct(StringComparer.OrdinalIgnoreCase).ToArray()));
    }

    private static string[] ReadLoose(LocalIndex index)
    {
        string? raw = index.GetState(LooseKey);
        if (raw is not { Length: > 0 })
        {
            return [];
        }

        try
        {
            // Unreadable JSON is treated as no paths. The next Loosen then overwrites the stored
            // value with only the new paths.
            return System.Text.Json.JsonSerializer.Deserialize<string[]>(raw) ?? [];
        }
        catch (System.Text.Json.JsonException)
        {
            return [];
        }
    }

    /// <summary>
    /// Takes the paths recorded since the last sweep and clears them, in one transaction,
    /// so that two runs cannot find the same files twice or miss one between them.
    /// </summary>
    public static IReadOnlyList<string> TakeLoose(LocalIndex index)
    {
        ArgumentNullException.ThrowIfNull(index);

        using var transaction = index.Begin();

        string[] taken = ReadLoose(index);
        // Nothing is written when the key is already absent. The read and the clear still share
        // one transaction.
        if (index.GetState(LooseKey) is not null)
        {
            index.SetState(LooseKey, null);
        }

        transaction.Commit();
        return taken;
    }

    /// <summary>Returns (entries marked gone, entries dropped entirely).</summary>
    private (int Gone, int Forgotten) Remove(
        Guid entryId, RemoteState state, List<Guid> touched, List<Guid> trashed)
    {
        var removed = index.MarkRemoteGone(entryId, state);

        if (removed.Count == 0)
        {
            return (0, 0);
        }

        // Every descendant the remote carried away is reported, not only the entry the
        // change named.
        trashed.AddRange(removed.Select(e => e.EntryId));
        touched.AddRange(removed.Where(e => e.KnownToDisk).Select(e => e.EntryId));

        // When none of the removed entries was ever on the local disk, the record is
        // dropped; otherwise it is kept, marked as gone from the remote.
        if (!removed.Any(e => e.KnownToDisk))
        {
            // Forget is called for the named entry only, while both counts report every entry
            // MarkRemoteGone returned.
            index.Forget(entryId);
            return (removed.Count, removed.Count);
        }

        return (removed.Count, 0);
    }

    /// <summary>
    /// Records <paramref name="state"/> against a folder that was removed by something
    /// other than a change response, and everything beneath it.
    /// </summary>
    public int Withdraw(Guid folderId, RemoteState state)
    {
        // Present is not a removal, so it is rejected before any transaction opens.
        ArgumentOutOfRangeException.ThrowIfEqual(state, RemoteState.Present);

        using var transaction = index.Begin();

        // Fresh empty lists are passed, so the touched and trashed reports are discarded here.
        int gone = Remove(folderId, state, [], []).Gone;

        transaction.Commit();
        return gone;
    }

    /// <summary>
    /// Starts, or resumes, a re-walk of the remote catalogue from the beginning. Nothing
    /// already recorded is removed directly: the records are what the local machine uses
    /// to recognise what is already there.
    /// </summary>
    public void Restart()
    {
        Begin(SnapshotMode);
    }

    /// <summary>
    /// Starts the re-walk that follows the catalogue being restored from a backup.
    /// </summary>
    /// <returns>
    /// <see langword="true"/> when no such re-walk was already in progress.
    /// </returns>
    public bool RestartAfterRestore()
    {
        // Read before Begin, because Begin writes the marker that NonDestructive checks.
        bool prior = NonDestructive;

        Begin(RestoredMode);

        return !prior;
    }

    private void Begin(string mode)
    {
        using var transaction = index.Begin();

        // A re-walk already under way after a restore stays one.
        string effective =
            string.Equals(index.GetState(ResyncKey), RestoredMode, StringComparison.Ordinal)
                ? RestoredMode
                : mode;

        if (string.Equals(effective, RestoredMode, StringComparison.Ordinal))
        {
            // A restore re-walk keeps no probe, so no earlier cursor can be offered as refused
            // afterwards.
            index.SetState(ProbeKey, null);
        }
        else
        {
            string? current = index.Cursor;
            // When the cursor is already null, for example on a second Restart mid-walk, the probe
            // recorded earlier is kept rather than erased.
            if (current is { Length: > 0 })
            {
                index.SetState(ProbeKey, current);
            }
        }

        // With the cursor null and the marker set, the next Apply treats its pages as a re-walk
        // and holds the cursor back until the last page.
        index.Cursor = null;
        index.SetState(ResyncKey, effective);

        transaction.Commit();

        // This runs only after Commit succeeds. The snapshot is dropped so that the next Apply
        // takes a new one from the index.
        _seen = null;
        _before = null;
        // This instance started the re-walk itself, so RefusedCursor reports nothing until the
        // process runs again with a fresh instance.
        _confirmed = true;
    }
}
