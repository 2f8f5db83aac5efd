/*
 * Tests the sync service end to end against a local web app built by StandIn. Synced starts that
 * app on a free loopback port, creates a SyncService with its own data folder and root, signs it
 * in and waits for a chosen stage. It then signs in a second client of its own, so tests can read
 * and change the drive directly. Each test changes files on disk or on the drive and polls with
 * Until, which fails after 45 seconds, until the other side shows the result.
 */
using BrareRio.Core.Api;
using BrareRio.Core.Auth;
using BrareRio.Core.Transfer;
using BrareRio.Linux.Engine;
using BrareRio.Tests.Core;
using Microsoft.AspNetCore.Builder;

namespace BrareRio.Tests.Engine;

/// <summary>
/// The service signed in to the stand-in drive through the browser stand-in, with a data folder
/// and a chosen sync root of its own.
/// </summary>
internal sealed class Synced : IAsyncDisposable
{
    /// <summary>
    /// Port 0 lets the system choose a free port; StandIn.Address reads back the one actually
    /// bound.
    /// </summary>
    private readonly WebApplication _app = StandIn.Build(["--urls", "http://127.0.0.1:0"]);
    /// <summary>
    /// Data and root both live under this one folder, so DisposeAsync removes both with a single
    /// delete.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("sync-").FullName;
    public SyncService Service { get; private set; } = null!;
    public BrareRioClient Client { get; private set; } = null!;
    public string Data => Path.Combine(_folder, "data");
    public string Root => Path.Combine(_folder, "Miritia Drive");
    public string Local(string relative) => Path.Combine(Root, relative);

    /// <summary>Sign-in opens the browser stand-in.</summary>
    static Synced() => Environment.SetEnvironmentVariable("PATH",
        Path.Combine(AppContext.BaseDirectory, "browser") + ":" + Environment.GetEnvironmentVariable("PATH"));

    /// <param name="before">What the root holds before the service first looks at it.</param>
    /// <param name="stage">The stage the start is awaited to.</param>
    public static async Task<Synced> StartAsync(Action<string>? before = null, SyncStage stage = SyncStage.Running)
    {
        var synced = new Synced();
        // The callback runs before the app starts and before the service exists, so whatever it
        // writes is already in place when the service first looks at the root.
        before?.Invoke(synced.Root);
        await synced._app.StartAsync();
        var drive = StandIn.Address(synced._app);
        // A 200 ms feed interval makes drive changes reach the service quickly.
        synced.Service = new SyncService(new SyncSettings
        {
            Issuer = new Uri(drive, "id"), Drive = drive, RootFolder = synced.Root, DeviceName = "test",
            StateFolder = synced.Data, SignInFolder = synced.Data, SettingsFile = Path.Combine(synced.Data, "config.json"),
            FeedEvery = TimeSpan.FromMilliseconds(200),
        });
        synced.Service.SignIn();
        // The awaited stage is Running by default; a test that expects a refused start passes
        // Stopped instead.
        await Until(() => synced.Service.Stage == stage);

        // This client signs in separately as "test-side" with its own token source, so the tests
        // act on the drive apart from the service's session.
        var http = new HttpClient { BaseAddress = drive };
        var endpoints = await OidcClient.DiscoverAsync(http, new Uri(drive, "id"), default);
        var oidc = new OidcClient(http, endpoints, "brarerio-sync");
        var tokens = new TokenSource(oidc, new Kept());
        await tokens.AdoptAsync(await new LoopbackSignIn(oidc, endpoints, "brarerio-sync")
            .SignInAsync(["openid", "offline_access"], "test-side", default), default);
        synced.Client = new BrareRioClient(http, tokens);
        return synced;
    }

    /// <summary>The live entries of the drive, each as it last stands.</summary>
    public async Task<IReadOnlyList<DriveEntry>> LiveAsync()
    {
        // The feed is read from the start, 500 changes a page; a later change overwrites an
        // earlier one for the same id, and deletions or trashed entries become null and are
        // dropped at the end.
        var entries = new Dictionary<Guid, DriveEntry?>();
        await foreach (var page in Client.ReadChangesAsync(null, 500, default))
            foreach (var change in page.Changes)
                entries[change.EntryId] = change.Kind == ChangeKind.Upserted && change.Entry is { TrashedAt: null } entry ? entry : null;
        return [.. entries.Values.OfType<DriveEntry>()];
    }

    /// <summary>The drive's entry of that name, once there is one.</summary>
    public async Task<DriveEntry> OnDriveAsync(string name)
    {
        DriveEntry? found = null;
        // The assignment inside the condition keeps the entry that ended the wait.
        await Until(async () => (found = (await LiveAsync()).FirstOrDefault(entry => entry.Name == name)) is not null);
        return found!;
    }

    public async Task<UploadOutcome> PutOnDriveAsync(string name, string text, DriveEntry? over = null)
    {
        var bytes = System.Text.Encoding.UTF8.GetBytes(text);
        // With no entry to replace, the file goes to the drive root; with one, its parent and
        // current version id are passed, so the upload lands over that entry.
        var parent = over?.ParentId ?? (await Client.GetRootAsync(default)).Id;
        return await new Uploader(Client).SendFileAsync(new MemoryStream(bytes), parent, name, bytes.Length,
            DateTimeOffset.UtcNow, over?.CurrentVersionId, null, _ => Task.CompletedTask, null, default);
    }

    public static Task Until(Func<bool> done) => Until(() => Task.FromResult(done()));

    public static async Task Until(Func<Task<bool>> done)
    {
        // The condition is checked before the deadline, so one that is already true returns at
        // once; otherwise it is polled every 100 ms.
        var deadline = DateTime.UtcNow + TimeSpan.FromSeconds(45);
        while (!await done())
        {
            Assert.True(DateTime.UtcNow < deadline, "timed out");
            await Task.Delay(100);
        }
    }

    public async ValueTask DisposeAsync()
    {
        // The service stops first, then the app, and only then is the folder holding data and root
        // deleted.
        Service.Dispose();
        await _app.DisposeAsync();
        Directory.Delete(_folder, true);
    }
}

public class SyncServiceTests
{
    [Fact]
    public async Task Local_files_and_a_folder_moved_in_whole_reach_the_drive_a_drive_file_comes_down_and_renames_cross_both_ways()
    {
        await using var synced = await Synced.StartAsync();
        // A file created in the root must show up on the drive.
        File.WriteAllText(synced.Local("here.txt"), "from here");
        await synced.OnDriveAsync("here.txt");
        // The folder is filled under the data folder, outside the root, then moved in as one step,
        // so the service sees a whole folder arrive at once.
        var whole = Path.Combine(synced.Data, "whole");
        Directory.CreateDirectory(whole);
        File.WriteAllText(Path.Combine(whole, "inside.txt"), "moved in");
        Directory.Move(whole, synced.Local("whole"));
        await synced.OnDriveAsync("inside.txt");
        await synced.PutOnDriveAsync("there.txt", "from there");
        await Synced.Until(() => File.Exists(synced.Local("there.txt")));
        Assert.Equal("from there", File.ReadAllText(synced.Local("there.txt")));

        File.Move(synced.Local("here.txt"), synced.Local("here renamed.txt"));
        await synced.OnDriveAsync("here renamed.txt");
        var there = await synced.OnDriveAsync("there.txt");
        // The rename is done on the drive, quoting the entry's current revision.
        await synced.Client.UpdateEntryAsync(there.Id, there.Revision, "there renamed.txt", null, default);
        await Synced.Until(() => File.Exists(synced.Local("there renamed.txt")) && !File.Exists(synced.Local("there.txt")));
        // The old name is gone from the drive, so the local rename went up as a rename and not as
        // a new file beside the old one.
        Assert.DoesNotContain(await synced.LiveAsync(), entry => entry.Name == "here.txt");
    }

    [Fact]
    public async Task Pause_holds_the_queue_resume_releases_it_and_a_change_on_both_sides_sets_the_local_copy_aside()
    {
        await using var synced = await Synced.StartAsync();
        File.WriteAllText(synced.Local("note.txt"), "first");
        var note = await synced.OnDriveAsync("note.txt");

        // Pausing for an hour holds the queue for the whole test.
        synced.Service.PauseUntil(DateTimeOffset.UtcNow.AddHours(1));
        File.WriteAllText(synced.Local("held.txt"), "held");
        // A positive outstanding count shows held.txt was queued; the three-second wait then shows
        // it was not sent while paused.
        await Synced.Until(() => synced.Service.Status.Tally.Outstanding > 0);
        await Task.Delay(TimeSpan.FromSeconds(3));
        Assert.DoesNotContain(await synced.LiveAsync(), entry => entry.Name == "held.txt");

        // The drive and the disk now both change note.txt from the version the service last
        // synced.
        await synced.PutOnDriveAsync("note.txt", "theirs", note);
        await Task.Delay(TimeSpan.FromSeconds(1));
        File.WriteAllText(synced.Local("note.txt"), "mine");
        synced.Service.ResumeNow();
        await synced.OnDriveAsync("held.txt");
        // After resume, the local text is kept in a separate copy matching this pattern, while
        // note.txt takes the drive's text.
        await Synced.Until(() => Directory.GetFiles(synced.Root, "note (conflit test *).txt").Length == 1
            && File.Exists(synced.Local("note.txt")) && File.ReadAllText(synced.Local("note.txt")) == "theirs");
        Assert.Equal("mine", File.ReadAllText(Directory.GetFiles(synced.Root, "note (conflit test *).txt")[0]));
    }

    [Fact]
    public async Task A_mass_deletion_is_held_until_restored_or_confirmed()
    {
        await using var synced = await Synced.StartAsync(root =>
        {
            // The loop runs from 0 to MassCount inclusive, making MassCount + 1 folders, one more
            // than MassCount.
            for (var i = 0; i <= SyncPlanner.MassCount; i++) Directory.CreateDirectory(Path.Combine(root, "bulk", $"f{i}"));
        });
        var bulk = synced.Local("bulk");
        // The count must exceed MassCount + 1 because bulk itself is a folder too.
        await Synced.Until(async () => (await synced.LiveAsync()).Count(entry => entry.Kind == EntryKind.Folder) > SyncPlanner.MassCount + 1);

        Directory.Delete(bulk, true);
        // Deleting the tree leaves more than MassCount deletions held instead of sent.
        await Synced.Until(() => synced.Service.HeldDeletions > SyncPlanner.MassCount);
        // The time is taken before the restore, so waiting for a later sweep makes sure the
        // restore has run.
        var restored = DateTimeOffset.UtcNow;
        synced.Service.RestoreDeletions();
        await Synced.Until(() => synced.Service.LastSweep?.At > restored && synced.Service.HeldDeletions == 0);
        Assert.Equal(SyncPlanner.MassCount + 1, Directory.GetDirectories(bulk).Length);

        Directory.Delete(bulk, true);
        await Synced.Until(() => synced.Service.HeldDeletions > SyncPlanner.MassCount);
        // While held, the deletion has not reached the drive; only ConfirmDeletions sends it.
        Assert.Contains(await synced.LiveAsync(), entry => entry.Name == "bulk");
        synced.Service.ConfirmDeletions();
        await Synced.Until(async () => !(await synced.LiveAsync()).Any(entry => entry.Name == "bulk"));
    }

    [Fact]
    public async Task A_root_another_account_holds_stops_the_start_and_is_left_alone()
    {
        var other = Guid.NewGuid();
        await using var synced = await Synced.StartAsync(root =>
        {
            // The root.json path here resolves to the service's data folder, so the root is
            // claimed for another tenant before the service starts.
            Assert.True(new RootOwner(Path.Combine(Path.GetDirectoryName(root)!, "data", "root.json")).Claim(other, root));
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "theirs.txt"), "another account's");
        }, SyncStage.Stopped);
        // The start stops with other_account, the claim still names the other tenant, and nothing
        // from the root was uploaded.
        Assert.Equal("other_account", synced.Service.Trouble);
        Assert.Equal(other, new RootOwner(Path.Combine(synced.Data, "root.json")).Read()?.Tenant);
        Assert.Empty(await synced.LiveAsync());
    }

    [Fact]
    public async Task A_start_the_drive_does_not_answer_is_tried_again_by_itself_until_it_runs()
    {
        // Binding port 0 and then stopping yields a port with nothing listening, so the drive
        // address is unreachable.
        var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        free.Start();
        var drive = new Uri($"http://127.0.0.1:{((System.Net.IPEndPoint)free.LocalEndpoint).Port}/");
        free.Stop();
        var folder = Directory.CreateTempSubdirectory("sync-").FullName;
        using var service = new SyncService(new SyncSettings
        {
            Issuer = new Uri(drive, "id"), Drive = drive, RootFolder = Path.Combine(folder, "root"), StateFolder = folder,
            SignInFolder = folder, SettingsFile = Path.Combine(folder, "config.json"), RetryAfter = _ => TimeSpan.FromMilliseconds(300),
        });
        service.SignIn();
        await Synced.Until(() => service.Trouble == "unreachable");
        Assert.Equal(SyncStage.Stopped, service.Stage);
        // The app starts at the same address only after the service has stopped, so reaching
        // Running with no trouble shows it retried without being asked.
        await using var app = StandIn.Build(["--urls", drive.ToString().TrimEnd('/')]);
        await app.StartAsync();
        await Synced.Until(() => service.Stage == SyncStage.Running);
        Assert.Null(service.Trouble);
    }

    [Fact]
    public async Task Signing_out_with_erase_leaves_the_drive_and_takes_the_local_copy_and_the_index()
    {
        await using var synced = await Synced.StartAsync();
        File.WriteAllText(synced.Local("kept.txt"), "on the drive");
        await synced.OnDriveAsync("kept.txt");

        // Erasing removes the local copy and the index.db under the data folder, but the file
        // stays on the drive.
        await synced.Service.SignOutAsync(erase: true);
        Assert.Equal(SyncStage.SignedOut, synced.Service.Stage);
        Assert.False(File.Exists(synced.Local("kept.txt")));
        Assert.Empty(Directory.GetFiles(synced.Data, "index.db", SearchOption.AllDirectories));
        Assert.Contains(await synced.LiveAsync(), entry => entry.Name == "kept.txt");
    }
}
