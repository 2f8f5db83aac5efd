/*
 * Starts a private session D-Bus daemon, serves the tray's StatusNotifier on one connection, and
 * sends dbusmenu Event calls from a second connection as a menu host would. It checks that only a
 * click on a shown item that is not a separator raises that item's TrayCommand.
 */
using System.Diagnostics;
using BrareRio.Linux.Engine;
using BrareRio.Linux.Tray;
using Tmds.DBus.Protocol;

namespace BrareRio.Tests.Desktop;

public class StatusNotifierTests
{
    [Fact]
    public async Task A_click_sent_over_dbusmenu_raises_the_command_of_the_item_shown()
    {
        // --nofork keeps the daemon in this child process so Kill ends it, and --print-address=1
        // writes the bus address to standard output, read as the first line.
        using var daemon = Process.Start(new ProcessStartInfo("dbus-daemon", "--session --nofork --print-address=1")
            { RedirectStandardOutput = true })!;
        try
        {
            var address = (await daemon.StandardOutput.ReadLineAsync())!;
            using var own = new DBusConnection(address);
            using var host = new DBusConnection(address);
            await own.ConnectAsync();
            await host.ConnectAsync();
            await using var tray = new StatusNotifier(own, new Dictionary<string, IReadOnlyList<IconPixmap>>());
            var commands = new List<TrayCommand>();
            tray.Command += (_, command) => commands.Add(command);
            await tray.StartAsync();
            // The menu must be set before the clicks so their ids map to items; the paused menu
            // shows Resume and not Pause.
            tray.SetMenu(TrayMenu.For(TrayStrings.English, paused: true));

            // Resume is item 4 of a paused menu; 1000 is its first separator; 3 (pause) is not shown.
            foreach (var id in new[] { 4, 1000, 3 })
            {
                MessageBuffer click;
                using (var writer = host.GetMessageWriter())
                {
                    // The signature "isvu" is the item id, the event name, a variant of data and a
                    // timestamp, written in that order below.
                    writer.WriteMethodCallHeader(own.UniqueName, "/MenuBar", "com.canonical.dbusmenu", "Event", "isvu");
                    writer.WriteInt32(id);
                    writer.WriteString("clicked");
                    writer.WriteVariantInt32(0);
                    writer.WriteUInt32(0);
                    click = writer.CreateMessage();
                }

                await host.CallMethodAsync(click);
            }

            Assert.Equal([TrayCommand.Resume], commands);
            // Registered stays false here.
            Assert.False(tray.Registered);
        }
        finally
        {
            // Killed in finally so the daemon does not outlive a failing test.
            daemon.Kill();
        }
    }
}
