/*
 * Exercises the local index and the pending-work queue stored in it. Each test opens a fresh index
 * file in the temp folder and deletes it on dispose. Change pages go through ChangeApplier to
 * check derived paths, moves, renames, trashing and purging. PendingWork is driven through
 * enqueue, ready, postpone, cancel, fail and retry against a clock the tests move by hand.
 * QueuedMoves reads move and rename operations straight out of the same queue.
 */
using BrareRio.Core.Api;
using BrareRio.Core.Engine;
using BrareRio.Core.Index;

namespace BrareRio.Tests.Core;

public sealed class IndexTests : IDisposable
{
    /// <summary>
    /// A new random file name per instance; xUnit creates a new instance for each test, so every
    /// test gets its own index.
    /// </summary>
    private readonly string _file = Path.Combine(Path.GetTempPath(), $"index-{Guid.NewGuid():N}.db");
    private readonly LocalIndex _index;
    /// <summary>
    /// Handed to PendingWork as () =&gt; _now, so a test advances time by reassigning this field.
    /// </summary>
    private DateTimeOffset _now = new(2026, 1, 1, 12, 0, 0, TimeSpan.Zero);

    public IndexTests() => _index = LocalIndex.Open(_file);

    public void Dispose()
    {
        _index.Dispose();
        File.Delete(_file);
    }

    /// <summary>
    /// These ids are shared by all tests, which is harmless because each test has its own index
    /// file.
    /// </summary>
    private static readonly Guid Root = Guid.NewGuid(), Docs = Guid.NewGuid(), Note = Guid.NewGuid(),
        Old = Guid.NewGuid(), Kept = Guid.NewGuid();

    /// <summary>
    /// Builds an Upserted change carrying the whole entry; the revision defaults to 1.
    /// </summary>
    private static Change Up(Guid id, Guid? parent, string name, EntryKind kind = EntryKind.File, long revision = 1) => new()
    {
        Kind = ChangeKind.Upserted, EntryId = id,
        Entry = new DriveEntry { Id = id, ParentId = parent, Kind = kind, Name = name, Revision = revision },
    };

    [Fact]
    public void A_change_page_lands_with_derived_paths_then_moves_renames_and_removals_follow()
    {
        var applier = new ChangeApplier(_index);
        // The root has no parent and an empty name. Paths are names joined with '\' below the
        // root, leaving the root out, so note.txt under Docs becomes Docs\note.txt and the root's
        // own path is "".
        applier.Apply(new ChangePage
        {
            Changes = [Up(Root, null, "", EntryKind.Folder), Up(Docs, Root, "Docs", EntryKind.Folder),
                Up(Note, Docs, "note.txt"), Up(Old, Root, "old.txt"), Up(Kept, Docs, "kept.txt")],
            Cursor = "c1", HasMore = false,
        });
        Assert.Equal(@"Docs\note.txt", _index.Find(Note)!.RemotePath);
        Assert.Equal("", _index.FindByRemotePath("")!.RemotePath);
        // Root and Kept are marked synced and Old is not. After the next page, the unsynced
        // trashed Old is gone from the index, while the synced, purged Kept stays, marked Purged.
        _index.MarkSynced(Root, 1, null, "", null, null, 0);
        _index.MarkSynced(Kept, 1, "h", @"Docs\kept.txt", null, null, 3);

        // The second page renames Docs to Papers, moves Note to the root, trashes Old and purges
        // Kept.
        var result = applier.Apply(new ChangePage
        {
            Changes = [Up(Docs, Root, "Papers", EntryKind.Folder, 2), Up(Note, Root, "top.txt", revision: 2),
                new Change { Kind = ChangeKind.Trashed, EntryId = Old },
                new Change { Kind = ChangeKind.Purged, EntryId = Kept }],
            Cursor = "c2", HasMore = false,
        });

        Assert.Equal("top.txt", _index.Find(Note)!.RemotePath);
        // Kept had no upsert of its own yet its path follows its parent's rename, so descendants'
        // paths are derived again when a folder changes.
        Assert.Equal(@"Papers\kept.txt", _index.Find(Kept)!.RemotePath);
        Assert.Null(_index.Find(Old));
        Assert.Equal(RemoteState.Purged, _index.Find(Kept)!.RemoteState);
        // Trashed lists both trashed and purged entries in page order, while Touched holds only
        // Kept.
        Assert.Equal([Old, Kept], result.Trashed);
        Assert.Equal([Kept], result.Touched);
        Assert.Equal("c2", _index.Cursor);
        Assert.Equal(2, _index.Tally().Missing);
    }

    [Fact]
    public void Queued_moves_are_read_and_dropped_as_pending_work_stores_them()
    {
        // Enqueue takes the kind, the entry id and an optional JSON payload.
        var work = new PendingWork(_index, () => _now);
        work.Enqueue(OperationKind.Move, Docs, """{"target":"a"}""");
        work.Enqueue(OperationKind.Upload, Note, """{"path":"b"}""");
        work.Enqueue(OperationKind.Rename, Note, """{"target":"c"}""");

        // Read returns only the Move and Rename operations, with their payloads, in the order they
        // were queued, and skips the Upload.
        Assert.Equal([new QueuedMove(Docs, """{"target":"a"}"""), new QueuedMove(Note, """{"target":"c"}""")],
            QueuedMoves.Read(_index));
        // Drop removes Note's rename and returns 1. Note's Upload is still queued, so Holds(Note)
        // stays true.
        Assert.Equal(1, QueuedMoves.Drop(_index, Note));
        Assert.Equal([Docs], QueuedMoves.Read(_index).Select(m => m.EntryId));
        Assert.True(work.Holds(Note));
    }

    [Fact]
    public void Ready_work_comes_oldest_first_without_withheld_postponed_or_cancelled_kinds()
    {
        // The entry must exist in the index for Postpone to set its SyncState below.
        _index.Put(new IndexedEntry { EntryId = Note, Name = "n" });
        var work = new PendingWork(_index, () => _now);
        work.Enqueue(OperationKind.Upload, Note);
        work.Enqueue(OperationKind.Trash, Old);
        work.Enqueue(OperationKind.Download, Kept);
        // A second Trash for Old; Ready yields only one Trash, carrying this payload, so the later
        // enqueue replaced the earlier one.
        work.Enqueue(OperationKind.Trash, Old, """{"again":1}""");
        // Withheld kinds stay queued but are left out of Ready.
        work.Withheld = new HashSet<OperationKind> { OperationKind.Download };

        var ready = work.Ready(10);
        Assert.Equal([OperationKind.Upload, OperationKind.Trash], ready.Select(o => o.Kind));
        Assert.Equal("""{"again":1}""", ready[1].Payload);

        work.Postpone(ready[0], "quota_exceeded", TimeSpan.FromMinutes(10));
        work.Cancel(Old);
        Assert.Empty(work.Ready(10));
        Assert.Equal(SyncState.QuotaRefused, _index.Find(Note)!.SyncState);
        Assert.Equal("quota_exceeded", work.Postponed(Note));
        // The withheld Download is due now, yet NextDue is ten minutes ahead, so withheld kinds
        // are not counted in NextDue either.
        Assert.Equal(_now.AddMinutes(10), work.NextDue());

        // BringForward by reason makes the postponed upload ready at once, and completing it sets
        // the entry back to Synced. The remaining count of 1 is the withheld Download.
        Assert.Equal(1, work.BringForward(["quota_exceeded"]));
        work.Complete(Assert.Single(work.Ready(10)).Id);
        Assert.Equal(SyncState.Synced, _index.Find(Note)!.SyncState);
        Assert.Equal(1, work.Count());
    }

    [Fact]
    public void A_conflict_is_a_problem_to_show_but_not_a_failure()
    {
        _index.Put(new IndexedEntry { EntryId = Note, Name = "n", SyncState = SyncState.Conflict });
        _index.Put(new IndexedEntry { EntryId = Old, Name = "o", SyncState = SyncState.Failed });

        // Problems includes both the conflict and the failure, but the Failed tally counts only
        // the failure.
        Assert.Equal(2, _index.Problems().Count());
        Assert.Equal(1, _index.Tally().Failed);
    }

    [Fact]
    public void Failures_back_off_network_ones_never_give_up_and_others_do_until_retried()
    {
        _index.Put(new IndexedEntry { EntryId = Note, Name = "n" });
        var work = new PendingWork(_index, () => _now);
        work.Enqueue(OperationKind.Upload, Note);
        work.Enqueue(OperationKind.CreateFolder, null, """{"path":"x"}""");

        // MaxAttempts + 2 rounds, with the clock moved on one hour after each, give every
        // backed-off operation a chance to come due again.
        for (var i = 0; i < PendingWork.MaxAttempts + 2; i++)
        {
            var due = work.Ready(10);
            foreach (var operation in due)
            {
                // The CreateFolder operation has no entry and fails as a network error
                // ("unreachable"). The Upload fails as "server_500"; both failures are definitive.
                var outcome = work.Fail(operation, operation.EntryId is null ? "unreachable" : "server_500",
                    definitive: true, network: operation.EntryId is null);
                // Only the non-network Upload gives up, exactly on the failure that brings its
                // attempts to MaxAttempts; the network one never does.
                Assert.Equal(operation.EntryId is not null && operation.Attempts + 1 == PendingWork.MaxAttempts,
                    outcome == FailureOutcome.GivenUp);
            }

            // Right after failing, nothing is ready: every failure pushes its operation's due time
            // forward.
            Assert.Empty(work.Ready(10));
            _now = _now.AddHours(1);
        }

        // Stuck holds only the given-up Upload, and its entry is marked Failed.
        var stuck = Assert.Single(work.Stuck(10));
        Assert.Equal(Note, stuck.EntryId);
        Assert.Equal(SyncState.Failed, _index.Find(Note)!.SyncState);
        work.Fail(Assert.Single(work.Ready(10)), "unreachable", definitive: true, network: true);
        // Expedite by reason brings the network failure back to ready, and RetryNow revives the
        // stuck Upload, so both are ready again.
        Assert.Equal(1, work.Expedite(["unreachable"]));
        Assert.Equal(1, work.RetryNow(Note));
        Assert.Equal(2, work.Ready(10).Count);
    }
}
