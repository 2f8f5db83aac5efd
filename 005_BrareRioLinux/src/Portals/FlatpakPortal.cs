using System.Text;
using BrareRio.Linux.Engine;
using Tmds.DBus.Protocol;

namespace BrareRio.Linux.Portals;

/// <summary>
/// Watches the Flatpak portal for a newer installation of this application
/// and restarts into it on request.
/// </summary>
public sealed class FlatpakPortal : IDisposable
{
    public const string Service = "org.freedesktop.portal.Flatpak";
    public const string Path = "/org/freedesktop/portal/Flatpak";

    private const string Interface = "org.freedesktop.portal.Flatpak";
    private const uint LatestVersion = 2;

    private readonly DBusConnection _connection;
    private IDisposable? _watch;
    /// <summary>
    /// This is 0 until a newer installation is seen, then 1 for good. It is set by Interlocked and
    /// read by Volatile because signals arrive on portal threads.
    /// </summary>
    private int _newer;

    private FlatpakPortal(DBusConnection connection)
    {
        _connection = connection;
    }

    /// <summary>Raised once, from a portal thread, the first time a newer installation is noticed.</summary>
    public event EventHandler? NewerInstalled;

    /// <summary>True once <see cref="NewerInstalled"/> has been raised; safe to poll.</summary>
    public bool Newer => Volatile.Read(in _newer) == 1;

    /// <summary>
    /// Finds and watches the portal, or returns <see langword="null"/> when
    /// the portal cannot be reached.
    /// </summary>
    public static async Task<FlatpakPortal?> StartAsync(DBusConnection connection)
    {
        ArgumentNullException.ThrowIfNull(connection);

        var portal = new FlatpakPortal(connection);
        try
        {
            // CreateUpdateMonitor returns the monitor's own object path. The signal is watched on
            // that path, not on Path.
            var monitor = await connection.CallMethodAsync(
                    MonitorCall(connection),
                    static (message, _) => message.GetBodyReader().ReadObjectPathAsString())
                .ConfigureAwait(false);

            portal._watch = await connection.WatchSignalAsync(
                    Service, monitor, "org.freedesktop.portal.Flatpak.UpdateMonitor", "UpdateAvailable",
                    static (message, _) => message.GetBodyReader().ReadDictionaryOfStringToVariantValue(),
                    update =>
                    {
                        if (update.HasValue)
                        {
                            portal.Saw(update.Value);
                        }
                    },
                    ObserverFlags.None,
                    false)
                .ConfigureAwait(false);

            return portal;
        }
        catch (Exception exception) when (exception is DBusExceptionBase or InvalidOperationException)
        {
            Journal.Note("mise à jour", Portal.Failure(exception));
            // Any watch already set up is released, so callers get either a working portal or
            // null.
            portal.Dispose();
            return null;
        }
    }

    internal void Saw(IReadOnlyDictionary<string, VariantValue> update)
    {
        var running = Text(update, "running-commit");
        var local = Text(update, "local-commit");
        // An update counts only when both commits are strings and they differ. Equal commits mean
        // the running version is already the installed one.
        if (running is null || local is null || string.Equals(running, local, StringComparison.Ordinal))
        {
            return;
        }

        // Exchange lets only the first caller raise the event, even when several signals race.
        if (Interlocked.Exchange(ref _newer, 1) == 0)
        {
            DebugTrace.Note("mise à jour", "installée, redémarrage attendu");
            NewerInstalled?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Asks the portal to start the latest installed version of this application.
    /// </summary>
    /// <param name="arguments"><see cref="BackgroundStartup.CommandLine"/> and nothing else.</param>
    public async Task RestartLatestAsync(IReadOnlyList<string> arguments)
    {
        ArgumentNullException.ThrowIfNull(arguments);
        // No reply body is read. A failed call shows up as an exception from the await.
        await _connection.CallMethodAsync(SpawnCall(_connection, arguments)).ConfigureAwait(false);
    }

    /// <summary>A commit is read only when it arrives as a string.</summary>
    private static string? Text(IReadOnlyDictionary<string, VariantValue> update, string key)
    {
        if (!update.TryGetValue(key, out var value) || value.Type is not VariantValueType.String)
        {
            return null;
        }

        return value.GetString();
    }

    private static MessageBuffer MonitorCall(DBusConnection connection)
    {
        using var writer = connection.GetMessageWriter();
        // The options dictionary is sent empty.
        writer.WriteMethodCallHeader(Service, Path, Interface, "CreateUpdateMonitor", "a{sv}");
        writer.WriteDictionaryEnd(writer.WriteDictionaryStart());
        return writer.CreateMessage();
    }

    private static MessageBuffer SpawnCall(DBusConnection connection, IReadOnlyList<string> arguments)
    {
        using var writer = connection.GetMessageWriter();
        // The writes below must follow this signature exactly: working directory, argv, descriptor
        // map, environment, flags, options.
        writer.WriteMethodCallHeader(Service, Path, Interface, "Spawn", "ayaaya{uh}a{ss}ua{sv}");
        // Byte-array strings go NUL-terminated, so "/" is sent as 2 bytes.
        writer.WriteArray(Bytes("/"));

        var argv = writer.WriteArrayStart(DBusType.Array);
        foreach (var argument in arguments)
        {
            writer.WriteArray(Bytes(argument));
        }

        writer.WriteArrayEnd(argv);

        writer.WriteDictionaryEnd(writer.WriteDictionaryStart()); // No file descriptors.
        writer.WriteDictionaryEnd(writer.WriteDictionaryStart()); // No environment.
        writer.WriteUInt32(LatestVersion);                        // So the newest installed version runs.
        writer.WriteDictionaryEnd(writer.WriteDictionaryStart()); // Default options.
        return writer.CreateMessage();
    }

    /// <summary>
    /// For example, "miritia-drive" is 14 characters and becomes 15 bytes.
    /// </summary>
    private static byte[] Bytes(string text) => Encoding.UTF8.GetBytes(text + "\0");

    public void Dispose()
    {
        // Nulling the watch makes a second Dispose do nothing.
        _watch?.Dispose();
        _watch = null;
    }
}
