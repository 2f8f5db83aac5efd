/*
 * Runs the full-copy pieces against a signed-in drive fixture shared by each class. The tests
 * cover choosing folders, laying out the tree and downloading into a confined root, removing an
 * unchecked folder, the file manager verbs, and the hydration lanes. Every test works in its own
 * temp root plus a separate outside folder, which serves as the escape target and holds the index
 * file, and Dispose deletes both. The second class starts the whole sync service in a temp state
 * folder and waits on the disk for results.
 */
using BrareRio.Core.Api;
using BrareRio.Core.Engine;
using BrareRio.Core.Index;
using BrareRio.Core.Transfer;
using BrareRio.Linux.Engine;
using BrareRio.Linux.Engine.CloudFiles;
using BrareRio.Linux.Engine.Explorer;
using BrareRio.Linux.Engine.FullCopy;
using BrareRio.Tests.Core;

namespace BrareRio.Tests.Engine;

/// <summary>The full copy of the chosen folders and the file manager's verbs, against the stand-in drive.</summary>
public sealed class FullCopyTests(SignedInDrive drive) : IClassFixture<SignedInDrive>, IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("copy").FullName;
    private readonly string _outside = Directory.CreateTempSubdirectory("outside").FullName;

    public void Dispose()
    {
        Directory.Delete(_root, true);
        Directory.Delete(_outside, true);
    }

    /// <summary>
    /// Creates a folder at the top of the drive and uploads the data into it as a.txt. It returns
    /// the new folder, the upload outcome, and the drive's top entry, for callers that must seed an
    /// index with it.
    /// </summary>
    private async Task<(DriveEntry Folder, UploadOutcome File, DriveEntry Top)> FolderWithFileAsync(string folder, byte[] data)
    {
        var top = await drive.Client.GetRootAsync(default);
        var made = await drive.Client.CreateFolderAsync(top.Id, folder, default);
        var file = await new Uploader(drive.Client).SendFileAsync(new MemoryStream(data), made.Id, "a.txt", data.Length,
            DateTimeOffset.UtcNow, null, null, _ => Task.CompletedTask, null, default);
        return (made, file, top);
    }

    [Fact]
    public async Task Checking_a_folder_fetches_its_files_and_unchecking_it_removes_them_only_once_the_drive_holds_all()
    {
        var data = "bonjour"u8.ToArray();
        var (docs, _, top) = await FolderWithFileAsync("Docs", data);
        // This folder's name holds a backslash; further down it must end up as a refused name
        // problem rather than a missing entry.
        var refused = await drive.Client.CreateFolderAsync(docs.Id, @"rem\bad", default);
        using var index = LocalIndex.Open(Path.Combine(_outside, "index.db"));
        var applier = new ChangeApplier(index);
        // The drive's top entry goes into the index first, then every page the change feed returns
        // when read with no cursor.
        applier.Apply(new ChangePage { Changes = [new Change { Kind = ChangeKind.Upserted, EntryId = top.Id, Entry = top }] });
        await foreach (var page in drive.Client.ReadChangesAsync(null, 100, default)) applier.Apply(page);
        var work = new PendingWork(index);
        using var confined = new ConfinedRoot(_root);
        var copy = new CopyLayer(confined, work, new CopySelection(index));
        var download = new CopyDownload(index, confined, new Downloader(drive.Client));

        // While Docs is unchecked, laying the tree queues nothing. Once it is checked, laying
        // again queues operations that are each downloaded and then completed.
        copy.Selection.Uncheck(docs.Id);
        new TreeWriter(index, copy).Lay(default);
        Assert.Empty(work.Ready(10));
        copy.Selection.Check(docs.Id);
        new TreeWriter(index, copy).Lay(default);
        foreach (var operation in work.Ready(10))
        {
            Assert.NotNull(await download.RunAsync(operation, default));
            work.Complete(operation.Id);
        }
        var file = Path.Combine(_root, "Docs", "a.txt");
        Assert.Equal(data, File.ReadAllBytes(file));
        // The index records the synced path with a backslash separator, the same form as the
        // remote path.
        Assert.Equal(@"Docs\a.txt", index.FindBySyncedPath(@"Docs\a.txt")?.RemotePath);
        // Nothing may be left in the root's partial folder once every download has finished.
        Assert.Empty(Directory.EnumerateFileSystemEntries(Path.Combine(_root, ConfinedRoot.Partial)));
        // A name this disk refuses is refused among the problems, and no longer waits as missing.
        Assert.Equal((SyncState.RelayFailed, "name_unsupported", 0),
            (index.Find(refused.Id)!.SyncState, index.Find(refused.Id)!.ErrorCode, index.Tally().Missing));

        // A file the drive has not had yet holds the removal; once it is gone, the folder goes.
        copy.Selection.Uncheck(docs.Id);
        var removal = new CopyRemoval(index, work, new DiskScanner(_root), confined, path => path + ".aside");
        // new.txt exists only on disk, so Remove reports Waiting and leaves the synced file in
        // place. After it is deleted, the next Remove finishes, deletes the folder and clears
        // Docs' synced path.
        File.WriteAllText(Path.Combine(_root, "Docs", "new.txt"), "unsent");
        Assert.Equal(RemovalState.Waiting, removal.Remove(docs.Id));
        Assert.True(File.Exists(file));
        File.Delete(Path.Combine(_root, "Docs", "new.txt"));
        Assert.Equal(RemovalState.Done, removal.Remove(docs.Id));
        Assert.False(Directory.Exists(Path.Combine(_root, "Docs")));
        Assert.Null(index.Find(docs.Id)?.SyncedPath);
    }

    [Fact]
    public void The_confined_root_refuses_paths_that_leave_it_or_pass_through_a_link()
    {
        using var confined = new ConfinedRoot(_root);
        // CreateFolder returns true only when it made the folder, and a second call on the
        // existing one returns false.
        Assert.True(confined.CreateFolder("Docs"));
        Assert.False(confined.CreateFolder("Docs"));
        File.WriteAllText(Path.Combine(_root, "Docs", "a.txt"), "a");
        File.CreateSymbolicLink(Path.Combine(_root, "link"), _outside);

        // A .. escape and any path through the symbolic link to the outside folder throw
        // PathOutsideRootException, and nothing lands outside.
        Assert.Throws<PathOutsideRootException>(() => confined.Move(@"Docs\a.txt", @"..\a.txt"));
        Assert.Throws<PathOutsideRootException>(() => confined.CreateFolder(@"link\x"));
        Assert.Throws<PathOutsideRootException>(() => confined.Move(@"Docs\a.txt", @"link\a.txt"));
        Assert.Empty(Directory.EnumerateFileSystemEntries(_outside));

        // Remove on a non-empty folder reports NotEmpty, moving a file onto an existing folder
        // throws IOException, and moving a missing source returns false.
        Assert.Equal(Removal.NotEmpty, confined.Remove("Docs"));
        Assert.Throws<IOException>(() => confined.Move(@"Docs\a.txt", "Docs"));
        Assert.False(confined.Move(@"Docs\gone.txt", "b.txt"));
        // Removing the link deletes only the link: the outside folder survives, and a second
        // Remove reports Absent.
        Assert.Equal(Removal.Removed, confined.Remove("link"));
        Assert.True(Directory.Exists(_outside));
        Assert.Equal(Removal.Absent, confined.Remove("link"));
    }

    [Fact]
    public async Task The_file_manager_verbs_answer_for_a_synced_file_a_folder_and_a_path_outside_the_root()
    {
        var (folder, file, _) = await FolderWithFileAsync("Shared", "x"u8.ToArray());
        // Find answers from this map, keyed by backslash paths relative to the root, so any other
        // path, such as Shared\new.txt, counts as not synced.
        var entries = new Dictionary<string, IndexedEntry>
        {
            ["Shared"] = new() { EntryId = folder.Id, Kind = EntryKind.Folder },
            [@"Shared\a.txt"] = new() { EntryId = file.EntryId, Kind = EntryKind.File },
        };
        Directory.CreateDirectory(Path.Combine(_root, "Shared"));
        // The delegates below capture these two flags, so flipping them later changes what Online
        // and CreateLink report without rebuilding the verbs.
        var (failing, online) = (false, true);
        var verbs = new ExplorerVerbs(new ExplorerContext
        {
            Root = _root,
            Drive = new Uri("https://drive.example.test/"),
            Locale = "en",
            Ready = _ => Task.FromResult(ExplorerReadiness.Ready),
            Find = path => entries.GetValueOrDefault(path),
            CreateLink = (id, token) => failing ? throw new TimeoutException() : drive.Client.CreateShareLinkAsync(id, token),
            Online = () => new ExplorerOnline(online),
        });
        // Ask joins the path parts under the root into one full path and passes it with the verb.
        Task<ExplorerAnswer> Ask(ExplorerVerb verb, params string[] path) =>
            verbs.AnswerAsync(new ExplorerRequest(verb, Path.Combine([_root, .. path])), default);

        // The share link must serve the file's bytes when fetched.
        var link = (await Ask(ExplorerVerb.ShareLink, "Shared", "a.txt")).Copy;
        Assert.Equal("x"u8.ToArray(), await new HttpClient().GetByteArrayAsync(link));
        Assert.Equal($"https://drive.example.test/my-files/entries/{file.EntryId}?view=versions",
            (await Ask(ExplorerVerb.Versions, "Shared", "a.txt")).Browse?.AbsoluteUri);
        Assert.Equal($"https://drive.example.test/my-files/folders/{folder.Id}",
            (await Ask(ExplorerVerb.ViewOnline, "Shared")).Browse?.AbsoluteUri);
        // Versions on a folder, a share link for the root itself, and a path missing from the map
        // each get a message instead of a link.
        Assert.Equal(ExplorerStrings.English.FilesOnly, (await Ask(ExplorerVerb.Versions, "Shared")).Message);
        Assert.Equal(ExplorerStrings.English.RootNotShareable, (await Ask(ExplorerVerb.ShareLink)).Message);
        Assert.Equal(ExplorerStrings.English.NotSynced, (await Ask(ExplorerVerb.ShareLink, "Shared", "new.txt")).Message);
        online = false;
        // Offline, the outcome is offline, and no link is offered to copy even though the drive
        // would answer.
        var offline = await Ask(ExplorerVerb.ShareLink, "Shared");
        Assert.Equal(("offline", ExplorerStrings.English.NoLink, null), (offline.Outcome, offline.Message, offline.Copy));
        (online, failing) = (true, true);
        // When creating the link throws, the message names the exception type.
        Assert.Equal("The link could not be created (TimeoutException). Try again in a moment.",
            (await Ask(ExplorerVerb.ShareLink, "Shared")).Message);

        var outside = await verbs.AnswerAsync(new ExplorerRequest(ExplorerVerb.ViewOnline, Path.Combine(_outside, "a.txt")), default);
        Assert.Equal(("outside", ExplorerStrings.English.Outside), (outside.Outcome, outside.Message));
        // TryParse picks the verb and the quoted path out of a command line, mapping share to
        // ShareLink and keeping the forward-slash path as given.
        Assert.True(ExplorerRequest.TryParse($"--window --explorer share \"{_root}/Shared\"", out var parsed));
        Assert.Equal(new ExplorerRequest(ExplorerVerb.ShareLink, $"{_root}/Shared"), parsed);
    }

    [Fact]
    public async Task Hydration_lanes_go_to_the_smallest_waiter_first_and_come_back_once()
    {
        // With one lane, the first caller gets it at once, and the two later callers queue with
        // sizes 50 and 10.
        var lanes = new HydrationLanes(1);
        var first = await lanes.FirstAsync(default, 100);
        var large = lanes.FirstAsync(default, 50);
        var small = lanes.FirstAsync(default, 10);
        Assert.Equal(10, lanes.SmallestQueued);
        // Disposing twice hands the lane back only once, and it goes to the size-10 waiter first
        // even though the size-50 one queued earlier.
        first.Dispose();
        first.Dispose();
        (await small).Dispose();
        (await large).Dispose();
        Assert.Null(lanes.SmallestQueued);
        // With every lane back, TryExtra takes one lane without waiting, and a second try finds
        // none left.
        Assert.NotNull(lanes.TryExtra());
        Assert.Null(lanes.TryExtra());
    }
}

/// <summary>The whole service, signed in to the stand-in drive, keeping a full copy.</summary>
public sealed class FullCopyServiceTests(SignedInDrive drive) : IClassFixture<SignedInDrive>, IDisposable
{
    /// <summary>
    /// Places.New supplies a fresh state folder for each test, and Dispose deletes it recursively.
    /// </summary>
    private readonly string _state = Places.New("service");

    public void Dispose() => Directory.Delete(_state, true);

    private static async Task Until(Func<bool> done)
    {
        // Polls every 100 ms for up to 300 rounds, about 30 seconds, then asserts once more so
        // that a timeout fails the test.
        for (var waited = 0; !done() && waited < 300; waited++) await Task.Delay(100);
        Assert.True(done());
    }

    [Fact]
    public async Task A_signed_in_service_copies_the_checked_folders_and_answers_the_share_verb()
    {
        var top = await drive.Client.GetRootAsync(default);
        var docs = await drive.Client.CreateFolderAsync(top.Id, "Docs", default);
        await new Uploader(drive.Client).SendFileAsync(new MemoryStream("bonjour"u8.ToArray()), docs.Id, "a.txt", 7,
            DateTimeOffset.UtcNow, null, null, _ => Task.CompletedTask, null, default);
        var root = Path.Combine(_state, "root");
        // The issuer is the fixture's HTTP base address with id appended, the drive is that base
        // address, and every file the service writes stays in the state folder.
        using var service = new SyncService(new SyncSettings
        {
            Issuer = new Uri(drive.Http.BaseAddress!, "id"), Drive = drive.Http.BaseAddress!,
            StateFolder = _state, SettingsFile = Path.Combine(_state, "config.json"),
            SignInFolder = Path.Combine(_state, "sign-in"), RootFolder = root,
        });
        await service.StartAsync();
        var file = Path.Combine(root, "Docs", "a.txt");
        // No folder was checked first, yet Docs arrives on disk after start.
        await Until(() => File.Exists(file));
        Assert.Equal("bonjour", File.ReadAllText(file));

        // Unchecking and checking return true at once and take effect later, so each effect is
        // awaited on disk.
        Assert.True(service.UncheckFolder(docs.Id));
        await Until(() => !Directory.Exists(Path.Combine(root, "Docs")));
        Assert.True(service.CheckFolder(docs.Id));
        await Until(() => File.Exists(file));

        // The share verb, asked with the full path on disk, yields a link serving the file's
        // bytes.
        var answer = await service.AnswerExplorerAsync(new ExplorerRequest(ExplorerVerb.ShareLink, file));
        Assert.Equal("bonjour"u8.ToArray(), await new HttpClient().GetByteArrayAsync(answer.Copy));
    }
}
