using Tmds.DBus.Protocol;

namespace BrareRio.Linux.App;

public static class Program
{
    /// The argument that selects another entry point than the window.
    public const string ExportDebug = "--export-debug";

    /// The mark left on the command line by the replacement itself, so
    /// the new process knows to wait for its predecessor.
    public const string Restarted = "--restarted";

    public static int Main(string[] args)
    {
        ArgumentNullException.ThrowIfNull(args);
        // The form that matters to a machine carries no display and
        // queues no window, so it must come before one is built.
        if (args.Length != 0 && args[0] == ExportDebug)
        {
            // Only the second argument, if any, is passed on; the rest are ignored.
            return DebugExport.Run(args.Length > 1 ? args[1] : null, Console.Out);
        }
        if (args.Contains(Restarted, StringComparer.Ordinal))
        {
            WaitForPreviousAsync(Shell.AppId).GetAwaiter().GetResult();
            // The shell receives the arguments without the marker.
            args = [.. args.Where(arg => arg != Restarted)];
        }
        // Registered before the application: parser state is global.
        PageScheme.Register();
        using Shell shell = new();
        return shell.Run(shell.TakeExplorer(args));
    }

    /// How long a restart may take from the button to having a window,
    /// with the previous process given the worst of that to quit.
    private static readonly TimeSpan PreviousEnds = TimeSpan.FromSeconds(30);

    /// Waits for the process holding `name` to quit, on the session
    /// bus. Best effort within `PreviousEnds`: a machine without a bus
    /// this application can reach waits a short moment instead and
    /// then starts.
    private static async Task WaitForPreviousAsync(string name)
    {
        try
        {
            using DBusConnection bus = new(DBusAddress.Session);
            await bus.ConnectAsync().ConfigureAwait(false);
            DateTimeOffset until = DateTimeOffset.UtcNow + PreviousEnds;
            // Polling every 200 ms gives at most about 150 checks in the 30 seconds. After that,
            // startup goes ahead regardless.
            while (DateTimeOffset.UtcNow < until
                && await HasOwnerAsync(bus, name).ConfigureAwait(false))
            {
                await Task.Delay(200).ConfigureAwait(false);
            }
        }
        catch (Exception ex) when (ex is DBusExceptionBase or InvalidOperationException or IOException or ArgumentException)
        {
            // Without a reachable bus, a fixed 2 seconds stands in for the check.
            await Task.Delay(TimeSpan.FromSeconds(2)).ConfigureAwait(false);
        }
    }

    private static Task<bool> HasOwnerAsync(DBusConnection bus, string name)
    {
        MessageBuffer message;
        using (MessageWriter writer = bus.GetMessageWriter())
        {
            writer.WriteMethodCallHeader("org.freedesktop.DBus", "/org/freedesktop/DBus", "org.freedesktop.DBus", "NameHasOwner", "s");
            writer.WriteString(name);
            message = writer.CreateMessage();
        }
        // NameHasOwner answers true while some connection still owns the name.
        return bus.CallMethodAsync(message, (reply, _) => reply.GetBodyReader().ReadBool());
    }
}
