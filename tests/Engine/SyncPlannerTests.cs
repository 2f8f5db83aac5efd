/*
 * Runs SyncPlanner against a real LocalIndex in a temporary database file and a DiskScanner over a
 * temporary root, sharing one PendingWork queue. Each test sets up disk and index by hand, runs
 * Sweep or Look, then reads back the queued operations through PendingWork.Ready. Dispose closes
 * the index before deleting its file and the root.
 */
using BrareRio.Core.Api;
using BrareRio.Core.Index;
using BrareRio.Linux.Engine;

namespace BrareRio.Tests.Engine;

public sealed class SyncPlannerTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// The index file sits outside _root, so it is never among the files a sweep finds under the
    /// root.
    /// </summary>
    private readonly string _file = Path.Combine(Path.GetTempPath(), $"index-{Guid.NewGuid():N}.db");
    private readonly LocalIndex _index;
    private readonly PendingWork _work;
    private readonly DiskScanner _scanner;
    private readonly SyncPlanner _planner;

    public SyncPlannerTests()
    {
        _index = LocalIndex.Open(_file);
        _work = new PendingWork(_index);
        _scanner = new DiskScanner(_root);
        _planner = new SyncPlanner(_index, _work, _scanner);
    }

    public void Dispose()
    {
        // The index is closed first because an open database can keep its file in use when the
        // file is deleted.
        _index.Dispose();
        File.Delete(_file);
        Directory.Delete(_root, true);
    }

    /// <summary>A file on disk, synced in the index as it is now, at revision 1.</summary>
    private IndexedEntry Synced(string name, string content)
    {
        var full = Path.Combine(_root, name);
        File.WriteAllText(full, content);
        // Every synced field matches its current one and the local id, size and write time come
        // from the file just written, so a sweep sees no change until the test alters the disk or
        // the index.
        var entry = new IndexedEntry
        {
            EntryId = Guid.NewGuid(), Name = name, Kind = EntryKind.File, Revision = 1, SyncedRevision = 1,
            ContentHash = "synced", SyncedHash = "synced", RemotePath = name, SyncedPath = name,
            LocalFileId = _scanner.IdentityOf(name), LocalSize = content.Length, LocalMTime = File.GetLastWriteTimeUtc(full),
        };
        _index.Put(entry);
        return entry;
    }

    /// <summary>
    /// Fifty is more than any test queues; tuples let Assert.Equal compare the operations by value.
    /// </summary>
    private (OperationKind, Guid?, string)[] Queued() => [.. _work.Ready(50).Select(o => (o.Kind, o.EntryId, o.Payload))];

    [Fact]
    public void A_sweep_uploads_what_is_new_on_disk_sends_a_local_move_and_sets_apart_what_both_sides_changed()
    {
        File.WriteAllText(Path.Combine(_root, "new.txt"), "new");
        var moved = Synced("old.txt", "kept");
        File.Move(Path.Combine(_root, "old.txt"), Path.Combine(_root, "moved.txt"));
        var both = Synced("both.txt", "before");
        File.AppendAllText(Path.Combine(_root, "both.txt"), " and after");
        // Revision 2 with a new hash marks a remote change, and the appended text is a local
        // change, so both.txt changed on both sides.
        _index.Put(_index.Find(both.EntryId)! with { Revision = 2, ContentHash = "theirs" });

        var report = _planner.Sweep();

        // Two operations are queued, the upload and the move; both.txt becomes a conflict instead
        // of being queued.
        Assert.Equal((2, 1), (report.Queued, report.Conflicts));
        Assert.Equal(
            [(OperationKind.Upload, null, """{"path":"new.txt"}"""), (OperationKind.Move, moved.EntryId, """{"target":"moved.txt"}""")],
            Queued().OrderBy(q => q.Item1));
        Assert.Equal(SyncState.Conflict, _index.Find(both.EntryId)!.SyncState);
    }

    [Fact]
    public void A_case_twin_of_a_synced_name_is_refused_and_a_new_remote_entry_is_counted_incoming()
    {
        Synced("Doc.txt", "synced");
        // doc.txt differs from the synced Doc.txt only in case, so it is refused with
        // case_conflict instead of being uploaded.
        File.WriteAllText(Path.Combine(_root, "doc.txt"), "twin");
        // An entry with a remote revision but no synced or local fields has not reached the disk
        // yet; Look counts it as incoming without queueing anything.
        _index.Put(new IndexedEntry { EntryId = Guid.NewGuid(), Name = "r.txt", Kind = EntryKind.File, Revision = 1, RemotePath = "r.txt" });

        var sweep = _planner.Sweep();
        var look = _planner.Look(["r.txt"]);

        Assert.Equal([new RefusedName("doc.txt", "case_conflict")], sweep.RefusedNames);
        // The summed count is zero, so neither the twin nor the incoming entry was queued.
        Assert.Equal((0, 1), (sweep.Queued + look.Queued, look.Incoming));
        Assert.Empty(Queued());
    }
}
