/*
 * Runs the reconciler's decisions case by case on one synced file: what happens when the disk, the
 * drive, both or neither changed, when the file moved, and when either side deleted it. Decide
 * builds a reconciler whose hash function returns the given hash for any path, or null for content
 * that cannot be read, and keeps only the chosen action.
 */
using BrareRio.Core.Api;
using BrareRio.Core.Index;
using BrareRio.Linux.Engine;
using BrareRio.Linux.Engine.CloudFiles;

namespace BrareRio.Tests.Engine;

public class ReconcilerTests
{
    private static readonly DateTime At = new(2026, 3, 1, 8, 0, 0, DateTimeKind.Utc);

    /// <summary>A file synced at "a.txt", revision 2, with content "old".</summary>
    private static readonly IndexedEntry Synced = new()
    {
        EntryId = Guid.NewGuid(), Name = "a.txt", Kind = EntryKind.File, Revision = 2, SyncedRevision = 2,
        ContentHash = "old", SyncedHash = "old", RemotePath = "a.txt", SyncedPath = "a.txt", LocalSize = 3, LocalMTime = At,
    };

    /// <summary>
    /// By default the disk item matches the synced size and time exactly, so only the arguments
    /// passed make it differ.
    /// </summary>
    private static DiskItem Disk(string path = "a.txt", long size = 3, DateTime? at = null) =>
        new() { Path = path, Size = size, MTime = at ?? At, OnDisk = true };

    private static SyncAction Decide(DiskItem? disk, IndexedEntry? entry, string? hash = null) =>
        new Reconciler(_ => hash).Decide(disk, entry).Action;

    [Fact]
    public void A_change_on_one_side_goes_to_the_other_and_what_agrees_is_left_alone()
    {
        // With no disk item and no synced path, the entry was never laid down here, so it is
        // marked changed rather than deleted on the drive.
        Assert.Equal(SyncAction.MarkChanged, Decide(null, Synced with { SyncedPath = null, SyncedRevision = null }));
        Assert.Equal(SyncAction.None, Decide(Disk(), Synced));
        // Revision 3 against synced 2 means the drive moved ahead while the disk stayed as synced.
        Assert.Equal(SyncAction.MarkChanged, Decide(Disk(), Synced with { Revision = 3 }));
        Assert.Equal(SyncAction.QueueUpload, Decide(Disk(size: 9), Synced, "new"));
        // Content that cannot be read is sent for the drive to confirm; new stamps on the same content are only taken in.
        Assert.Equal(SyncAction.ConfirmUpload, Decide(Disk(size: 9), Synced));
        Assert.Equal(SyncAction.Adopt, Decide(Disk(at: At.AddHours(1)), Synced, "old"));
    }

    [Fact]
    public void Changed_on_both_sides_is_a_conflict_unless_both_hold_the_same_content()
    {
        var both = Synced with { Revision = 3, ContentHash = "theirs" };

        // Both sides changed: a disk hash of mine against the drive's theirs is a conflict, while
        // a disk hash equal to theirs is simply adopted.
        Assert.Equal(SyncAction.Conflict, Decide(Disk(size: 9), both, "mine"));
        Assert.Equal(SyncAction.Adopt, Decide(Disk(size: 9), both, "theirs"));
        // Never synced here, and other content under the same name.
        Assert.Equal(SyncAction.Conflict, Decide(Disk(), Synced with { SyncedPath = null }, "mine"));
        // A folder on disk where the index holds a file is an error.
        Assert.Equal(SyncAction.Error, Decide(Disk() with { IsDirectory = true }, Synced));
    }

    [Fact]
    public void A_move_on_the_drive_follows_here()
    {
        // The remote path docs\b.txt differs from the synced a.txt, so the disk copy is moved to
        // match it.
        Assert.Equal(SyncAction.ApplyLocalMove, Decide(Disk(), Synced with { RemotePath = @"docs\b.txt" }));
        // A change of case alone realigns the index.
        Assert.Equal(SyncAction.MarkChanged, Decide(Disk("A.txt"), Synced));
    }

    [Fact]
    public void A_deletion_follows_unless_the_other_side_changed_meanwhile()
    {
        var gone = Synced with { RemoteState = RemoteState.Trashed };

        // Missing on disk and unchanged on the drive, the file is deleted on the drive, but with
        // revision 3 it is marked changed instead.
        Assert.Equal(SyncAction.QueueRemoteDelete, Decide(null, Synced));
        Assert.Equal(SyncAction.MarkChanged, Decide(null, Synced with { Revision = 3 }));
        // Trashed on the drive: an unchanged disk copy is deleted, a changed one of size 9 is only
        // forgotten, and one missing from disk is forgotten too.
        Assert.Equal(SyncAction.ApplyLocalDelete, Decide(Disk(), gone));
        Assert.Equal(SyncAction.Forget, Decide(Disk(size: 9), gone, "mine"));
        Assert.Equal(SyncAction.Forget, Decide(null, gone));
    }
}
