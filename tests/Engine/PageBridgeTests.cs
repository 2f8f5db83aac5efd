/*
 * Tests the message bridge between the app's page and the sync service, and the watcher that reads
 * the drive's service status. The bridge test builds a service with loopback addresses and an
 * update source that always reports an installed update. The watcher test starts a local server on
 * a free port and reads from it.
 */
using System.Text.Json.Nodes;
using BrareRio.Linux.Engine;
using Microsoft.AspNetCore.Builder;

namespace BrareRio.Tests.Engine;

public sealed class PageBridgeTests : IDisposable
{
    private readonly string _state = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_state, true);

    /// <summary>
    /// Both calls report UpdateInstalled, which the bridge must present to the page as available.
    /// </summary>
    private sealed class Installed : IUpdates
    {
        public Task<UpdateCheck> CheckAsync(CancellationToken cancellationToken = default) => Task.FromResult(new UpdateCheck(UpdateState.UpdateInstalled));
        public Task<UpdateCheck> InstallAsync(CancellationToken cancellationToken = default) => CheckAsync(cancellationToken);
    }

    [Fact]
    public async Task A_frame_is_answered_under_its_id_and_an_installed_update_is_offered_as_available()
    {
        using var service = new SyncService(new SyncSettings
        {
            Issuer = new Uri("http://127.0.0.1:9/id"), Drive = new Uri("http://127.0.0.1:9/"),
            StateFolder = _state, SettingsFile = Path.Combine(_state, "config.json"),
            SignInFolder = Path.Combine(_state, "sign-in"), RootFolder = Path.Combine(_state, "root"),
        });
        var bridge = new WebBridge(service) { Updates = new Installed() };

        // Each frame is JSON with an id and a kind, and the reply echoes the id. For update-check,
        // the reply carries kind update with the state inside its payload.
        var update = JsonNode.Parse((await bridge.HandleAsync("""{"id":"7","kind":"update-check"}"""))!)!;
        var unknown = JsonNode.Parse((await bridge.HandleAsync("""{"id":"8","kind":"nothing"}"""))!)!;

        Assert.Equal(("7", "update", "available"), ((string?)update["id"], (string?)update["kind"], (string?)update["payload"]!["state"]));
        // An unknown kind still gets a reply under its id, carrying an unknown_kind error.
        Assert.Equal(("8", "nothing", "unknown_kind"), ((string?)unknown["id"], (string?)unknown["kind"], (string?)unknown["error"]));
        // A frame that is not complete JSON gets no reply at all.
        Assert.Null(await bridge.HandleAsync("""{"id":"9","""));
        // Navigate builds a frame with no id that tells the page which view to show.
        Assert.Equal("""{"kind":"navigate","payload":{"view":"settings"}}""", WebBridge.Navigate("settings"));
    }

    [Fact]
    public async Task The_status_watcher_keeps_the_drive_s_reading_and_opens_its_page()
    {
        await using var app = StandIn.Build(["--urls", "http://127.0.0.1:0"]);
        await app.StartAsync();
        var drive = StandIn.Address(app);
        using var watcher = new ServiceStatusWatcher(drive, development: false);

        // The first read returns true and gives a reading with no banner, and the second read
        // returns false. The page address is the status path on the drive.
        Assert.True(await watcher.ReadAsync());
        Assert.Null(watcher.Current!.Banner);
        Assert.Equal(new Uri(drive, "status"), watcher.PageAddress);
        Assert.False(await watcher.ReadAsync());
    }
}
