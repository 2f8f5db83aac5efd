/*
 * Exercises the disk scanner and the case-twin check over a temporary root, with a fresh index
 * file per test that Dispose removes along with the root. The first test builds names that differ
 * only in case and checks which spelling is refused. The second checks the shape of scan results,
 * the refusal of a name holding a backslash, and the file identity the scanner reports.
 */
using BrareRio.Core.Api;
using BrareRio.Core.Index;
using BrareRio.Linux.Engine;

namespace BrareRio.Tests.Engine;

public sealed class DiskScanTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory().FullName;
    private readonly string _file = Path.Combine(Path.GetTempPath(), $"index-{Guid.NewGuid():N}.db");
    private readonly LocalIndex _index;

    public DiskScanTests() => _index = LocalIndex.Open(_file);

    public void Dispose()
    {
        _index.Dispose();
        File.Delete(_file);
        Directory.Delete(_root, true);
    }

    [Fact]
    public void Of_names_differing_only_in_case_the_synced_spelling_goes_on_and_the_others_are_refused_with_what_is_under_them()
    {
        File.WriteAllText(Path.Combine(_root, "Doc.txt"), "synced");
        File.WriteAllText(Path.Combine(_root, "doc.txt"), "twin");
        File.WriteAllText(Path.Combine(_root, "alone.txt"), "");
        Directory.CreateDirectory(Path.Combine(_root, "Notes"));
        Directory.CreateDirectory(Path.Combine(_root, "notes"));
        File.WriteAllText(Path.Combine(_root, "notes", "a.txt"), "");
        // Only Doc.txt is recorded as synced, so it is the spelling allowed to stay while doc.txt
        // is refused.
        _index.Put(new IndexedEntry { EntryId = Guid.NewGuid(), Name = "Doc.txt", Kind = EntryKind.File, SyncedPath = "Doc.txt" });
        var scanner = new DiskScanner(_root);
        var twins = new CaseTwins(_index, scanner, scanner.Exclusions);

        Assert.Null(twins.Refusing("Doc.txt"));
        Assert.Null(twins.Refusing("alone.txt"));
        Assert.Equal("doc.txt", twins.Refusing("doc.txt"));
        // Neither folder spelling is synced: both are refused, and a file under one is refused through it.
        Assert.Equal("Notes", twins.Refusing("Notes"));
        // Refusing takes backslash-separated paths and answers with the refused folder spelling
        // above the file, not the full path, while Shown turns the separators into forward slashes
        // for display.
        Assert.Equal("notes", twins.Refusing(@"notes\a.txt"));
        Assert.Equal("notes/a.txt", CaseTwins.Shown(@"notes\a.txt"));
    }

    [Fact]
    public void The_scan_gives_backslash_paths_with_their_identity_and_reports_names_sync_cannot_carry()
    {
        Directory.CreateDirectory(Path.Combine(_root, "a"));
        File.WriteAllText(Path.Combine(_root, "a", "b.txt"), "12345");
        // On Linux a backslash is an ordinary name character, so this creates one file literally
        // named x\y inside a.
        File.WriteAllText(Path.Combine(_root, "a", @"x\y"), "");
        var scanner = new DiskScanner(_root);
        var refused = new List<RefusedName>();

        var items = scanner.Scan(null, null, refused).ToList();

        // Scan gives relative paths joined by backslashes, here with the folder before its file
        // and the folder's size as 0. The x\y file is left out of the items and appears only in
        // the refused list, with a forward slash between folder and name.
        Assert.Equal([("a", true, 0L), (@"a\b.txt", false, 5L)], items.Select(i => (i.Path, i.IsDirectory, i.Size)));
        Assert.True(items[1].OnDisk);
        Assert.Equal([new RefusedName(@"a/x\y", "name_unsupported")], refused);
        Assert.Equal(WindowsFileId.Read(Path.Combine(_root, "a", "b.txt")), scanner.IdentityOf(@"a\b.txt"));
    }
}
