/*
 * Runs BackupService against the shared signed-in drive, using a fresh temp folder per test
 * instance for local files, index files and backup state. ServiceAsync fills a new index from the
 * whole change feed before building the service. OnDriveAsync replays the feed into the live
 * entries and maps them to file paths and sizes. Tests cover suggested and picked folders landing
 * under "Sauvegardes/" plus the device name, left-out folders, and pickup after a quiet period.
 * They also cover disabling, removal, resending what the drive trashed, and refusal codes.
 */
using BrareRio.Core.Api;
using BrareRio.Core.Index;
using BrareRio.Core.Transfer;
using BrareRio.Linux.Engine.Backups;
using BrareRio.Tests.Core;

namespace BrareRio.Tests.Engine;

/// <summary>Folder backups through BackupService against the stand-in drive.</summary>
public sealed class BackupTests(SignedInDrive drive) : IClassFixture<SignedInDrive>, IDisposable
{
    private readonly string _folder = Places.New("backups");
    private readonly List<IDisposable> _open = [];
    /// <summary>
    /// Saved so Dispose can restore it after a test points XDG_CONFIG_HOME at a temp config folder.
    /// </summary>
    private readonly string? _config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

    public void Dispose()
    {
        // Services are added before their indexes, so each service is disposed before the index it
        // uses.
        foreach (var one in _open) one.Dispose();
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _config);
        Directory.Delete(_folder, true);
    }

    /// <summary>
    /// Creates the folder and writes each file, making any subfolders named in the file name, such
    /// as "sub/b.txt".
    /// </summary>
    private string Folder(string relative, params (string Name, string Text)[] files)
    {
        var path = Directory.CreateDirectory(Path.Combine(_folder, relative)).FullName;
        foreach (var (name, text) in files)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(path, name))!);
            File.WriteAllText(Path.Combine(path, name), text);
        }
        return path;
    }

    /// <summary>A service whose session index knows the drive as the feed left it.</summary>
    private async Task<BackupService> ServiceAsync(string device)
    {
        var index = LocalIndex.Open(Path.Combine(_folder, device + ".db"));
        // Every entry in the feed is put into the index, passed the entry already indexed under
        // its id, if any.
        await foreach (var page in drive.Client.ReadChangesAsync(null, 500, default))
            foreach (var change in page.Changes)
                if (change.Entry is { } entry) index.Put(IndexedEntry.FromRemote(entry, index.Find(entry.Id)));
        // AvailableBytes is fixed at 1 MiB, which the estimate test sees again. QuietFor is 100
        // ms, and the sync root is the "Drive" folder, which the overlap check refuses.
        var service = new BackupService(new BackupContext
        {
            Index = index, DeviceName = device, StateFolder = Path.Combine(_folder, "state-" + device),
            SyncRoot = Folder("Drive"), AvailableBytes = () => 1 << 20,
            Client = drive.Client, Uploader = new Uploader(drive.Client),
        }) { Language = () => "fr", QuietFor = TimeSpan.FromMilliseconds(100) };
        _open.Add(service);
        _open.Add(index);
        return service;
    }

    /// <summary>The files on the drive by their path, with their size.</summary>
    private async Task<Dictionary<string, long>> OnDriveAsync()
    {
        Dictionary<Guid, DriveEntry> live = [];
        await foreach (var page in drive.Client.ReadChangesAsync(null, 500, default))
            foreach (var change in page.Changes)
                if (change.Entry is { TrashedAt: null } entry) live[entry.Id] = entry;
                else live.Remove(change.EntryId);
        // Walks up through live parents and stops at the parent whose own parent is null, taken as
        // the root, whose name is left out. A file f in root-level folder A becomes "A/f".
        string PathOf(DriveEntry e) => e.ParentId is { } p && live.TryGetValue(p, out var parent) && parent.ParentId is not null
            ? PathOf(parent) + "/" + e.Name : e.Name;
        return live.Values.Where(e => e.Kind == EntryKind.File).ToDictionary(PathOf, e => e.Size);
    }

    [Fact]
    public async Task A_suggested_folder_and_a_picked_path_go_to_the_device_folder_and_a_change_is_sent_again()
    {
        var documents = Folder("Documents", ("a.txt", "one"), ("node_modules/x.js", "left out"));
        var picked = Folder("Travail", ("sub/b.txt", "two!"));
        // user-dirs.dirs sets XDG_DOCUMENTS_DIR to the test folder, which is where the Documents
        // suggestion comes from.
        File.WriteAllText(Path.Combine(Folder("config"), "user-dirs.dirs"), $"XDG_DOCUMENTS_DIR=\"{documents}\"\n");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_folder, "config"));
        var service = await ServiceAsync("Ada PC");
        await service.StartAsync();

        var suggested = Assert.Single(service.Suggestions(), k => k.Key == "Documents");
        Assert.Equal(("Documents", documents, false), (suggested.Name, suggested.LocalPath, suggested.Added));
        var first = service.Add(suggested.LocalPath);
        var second = service.Add(picked);
        // Once its path has been added, the suggestion reports Added.
        Assert.True(Assert.Single(service.Suggestions(), k => k.Key == "Documents").Added);
        await service.RunNowAsync(first.Id);
        await service.RunNowAsync(second.Id);

        var files = await OnDriveAsync();
        // Sizes are the text lengths, 3 and 4 bytes, under the device folder and the folder's own
        // name.
        Assert.Equal(3, files["Sauvegardes/Ada PC/Documents/a.txt"]);
        Assert.Equal(4, files["Sauvegardes/Ada PC/Travail/sub/b.txt"]);
        Assert.DoesNotContain(files.Keys, k => k.Contains("node_modules", StringComparison.Ordinal));
        var shown = service.List();
        Assert.Equal(["Sauvegardes/Ada PC/Documents", "Sauvegardes/Ada PC/Travail"], shown.Select(f => f.RemotePath));
        Assert.All(shown, f => Assert.True(f is { Phase: BackupPhase.Idle, Pending: 0, Failed: 0, Files: 1, LastRunAt: not null }));

        // Picked up by the watcher once the folder has been quiet.
        File.WriteAllText(Path.Combine(documents, "a.txt"), "one, then more");
        // Polls up to 100 times, 100 ms apart, until the file's size changes; "one, then more" is
        // 14 bytes.
        for (var i = 0; i < 100 && (await OnDriveAsync())["Sauvegardes/Ada PC/Documents/a.txt"] == 3; i++) await Task.Delay(100);
        Assert.Equal(14, (await OnDriveAsync())["Sauvegardes/Ada PC/Documents/a.txt"]);
    }

    [Fact]
    public async Task A_disabled_backup_sends_nothing_more_and_a_removed_one_is_forgotten()
    {
        var photos = Folder("Photos", ("p.jpg", "pixels"));
        var service = await ServiceAsync("Bob");
        await service.StartAsync();
        var added = service.Add(photos);
        await service.RunNowAsync(added.Id);
        // Each backup keeps a state file named backup-<id>.db in the service's state folder.
        Assert.True(File.Exists(Path.Combine(_folder, "state-Bob", $"backup-{added.Id}.db")));

        service.SetEnabled(added.Id, false);
        Assert.Equal(BackupPhase.Paused, Assert.Single(service.List()).Phase);
        File.WriteAllText(Path.Combine(photos, "q.jpg"), "more pixels");
        await service.RunNowAsync(added.Id);
        // The half-second wait gives the watcher, quiet for 100 ms, time to send q.jpg had the
        // backup still been enabled.
        await Task.Delay(500);
        Assert.Equal(["Sauvegardes/Bob/Photos/p.jpg"], (await OnDriveAsync()).Keys.Where(k => k.StartsWith("Sauvegardes/Bob/", StringComparison.Ordinal)));

        service.Remove(added.Id);
        Assert.Empty(service.List());
        // Removing the backup deletes its state file, and later calls for its id are refused with
        // "unknown_backup".
        Assert.False(File.Exists(Path.Combine(_folder, "state-Bob", $"backup-{added.Id}.db")));
        Assert.Equal("unknown_backup", Assert.Throws<BackupRefusedException>(() => service.SetEnabled(added.Id, true)).Code);
    }

    [Fact]
    public async Task What_the_drive_trashed_is_sent_again()
    {
        var service = await ServiceAsync("Dee");
        await service.StartAsync();
        var added = service.Add(Folder("Notes", ("n.txt", "note")));
        await service.RunNowAsync(added.Id);
        Guid id = default;
        // Takes the id from the last change in the feed that names n.txt.
        await foreach (var page in drive.Client.ReadChangesAsync(null, 500, default))
            id = page.Changes.LastOrDefault(c => c.Entry?.Name == "n.txt")?.EntryId ?? id;
        await drive.Client.TrashEntryAsync(id, default);

        // ServerTrashed tells the service about the trash, and the next run sends the 4-byte file
        // again.
        service.ServerTrashed([id]);
        await service.RunNowAsync(added.Id);
        Assert.Equal(4, (await OnDriveAsync())["Sauvegardes/Dee/Notes/n.txt"]);
    }

    [Fact]
    public async Task Overlapping_and_system_folders_are_refused_and_the_estimate_counts_files_and_bytes()
    {
        var music = Folder("Music", ("a.mp3", "12345"), ("b/c.mp3", "678"), (".git/HEAD", "ref"));
        var service = await ServiceAsync("Cy");
        var estimate = await service.EstimateAsync(music);
        // Two files of 5 + 3 = 8 bytes are counted, with .git/HEAD left out, and the available
        // bytes are 1 << 20.
        Assert.Equal(new BackupEstimate(2, 8, 1 << 20, true, 0), estimate);

        service.Add(music);
        string Refused(string path) => Assert.Throws<BackupRefusedException>(() => service.Add(path)).Code;
        // Each refusal has its own code: already added, inside a backup, inside the sync root, a
        // system folder or the home folder, and a path that does not exist.
        Assert.Equal("already_added", Refused(music));
        Assert.Equal("overlaps_backup", Refused(Path.Combine(music, "b")));
        Assert.Equal("overlaps_sync_root", Refused(Folder("Drive/Inside")));
        Assert.Equal("system_folder", Refused("/usr"));
        Assert.Equal("system_folder", Refused(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)));
        Assert.Equal("not_found", Refused(Path.Combine(_folder, "nowhere")));
    }
}
