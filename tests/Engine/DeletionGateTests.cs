/*
 * Checks that a proposed deletion of a vanished local file is either queued for the drive as a
 * trash operation or handed back for reconsideration. Each test gets a fresh temp root and a fresh
 * index file, opened in the constructor and removed in Dispose. Entries go straight into the
 * index, so the gate sees them as previously synced.
 */
using BrareRio.Core.Api;
using BrareRio.Core.Index;
using BrareRio.Linux.Engine;

namespace BrareRio.Tests.Engine;

public sealed class DeletionGateTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory().FullName;
    private readonly string _file = Path.Combine(Path.GetTempPath(), $"index-{Guid.NewGuid():N}.db");
    private readonly LocalIndex _index;

    public DeletionGateTests() => _index = LocalIndex.Open(_file);

    public void Dispose()
    {
        _index.Dispose();
        File.Delete(_file);
        Directory.Delete(_root, true);
    }

    /// <summary>
    /// Stores an entry whose synced revision is 1, so a revision above 1 makes the entry look
    /// changed on the drive since the last sync.
    /// </summary>
    private IndexedEntry Synced(string name, long revision)
    {
        var entry = new IndexedEntry
        {
            EntryId = Guid.NewGuid(), Name = name, Kind = EntryKind.File, Revision = revision, SyncedRevision = 1,
            RemotePath = name, SyncedPath = name,
        };
        _index.Put(entry);
        return entry;
    }

    [Fact]
    public void A_vanished_file_is_deleted_on_the_drive_unless_the_drive_changed_it_meanwhile()
    {
        var gone = Synced("a.txt", 1);
        var changed = Synced("b.txt", 2);
        var work = new PendingWork(_index);
        var returned = new List<Guid>();
        // The reconsider callback collects the ids the gate hands back instead of sending, so the
        // test can compare them afterwards.
        using var gate = new DeletionGate(_index, work, new DiskScanner(_root), reconsider: returned.AddRange);

        gate.Propose(gone.EntryId);
        gate.Propose(changed.EntryId);
        var report = gate.Settle();

        // a.txt has revision 1 against synced 1 and is sent, while b.txt has revision 2 against
        // synced 1 and is returned, so there is one of each.
        Assert.Equal((1, 1), (report.Sent, report.Returned));
        Assert.Equal([changed.EntryId], returned);
        Assert.Equal((OperationKind.Trash, gone.EntryId), work.Ready(10).Select(o => (o.Kind, o.EntryId!.Value)).Single());
    }
}
