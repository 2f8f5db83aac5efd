using BrareRio.Linux.Engine;
using Tmds.DBus.Protocol;

namespace BrareRio.Linux.Keyring;

/// <summary>
/// Watches the desktop session: its end (logind preparing to shut down, or the session bus going
/// away with the session) and the screen locking and unlocking (the screen saver on the session
/// bus, logind's Lock and Unlock on the system bus).
/// </summary>
public sealed class SessionMonitor(DBusConnection session) : IDisposable
{
    private const string Login = "org.freedesktop.login1";

    private readonly List<IDisposable> _watches = [];
    private DBusConnection? _system;
    private int _ended;
    private bool _disposed;

    /// <summary>Raised once, from a bus thread, when the session ends.</summary>
    public event EventHandler? Ending;

    /// <summary>Raised from a bus thread with true when the screen locks and false when it unlocks.</summary>
    public event EventHandler<bool>? Locked;

    /// <summary>
    /// Starts watching. Each source that cannot be reached is left out; the others still report.
    /// </summary>
    public async Task StartAsync()
    {
        _ = EndWithBusAsync();
        foreach (var (service, path) in new[] { ("org.freedesktop.ScreenSaver", "/org/freedesktop/ScreenSaver"), ("org.gnome.ScreenSaver", "/org/gnome/ScreenSaver") })
        {
            await WatchAsync(session, service, path, service, "ActiveChanged",
                static (message, _) => message.GetBodyReader().ReadBool(), OnLocked).ConfigureAwait(false);
        }

        try
        {
            _system = new DBusConnection(DBusAddress.System ?? throw new InvalidOperationException("no system bus"));
            await _system.ConnectAsync().ConfigureAwait(false);
            await WatchAsync(_system, Login, "/org/freedesktop/login1", Login + ".Manager", "PrepareForShutdown",
                static (message, _) => message.GetBodyReader().ReadBool(), going =>
                {
                    if (going) End();
                }).ConfigureAwait(false);
            MessageBuffer call;
            using (var writer = _system.GetMessageWriter())
            {
                // GetSessionByPID answers with this process's own session.
                writer.WriteMethodCallHeader(Login, "/org/freedesktop/login1", Login + ".Manager", "GetSessionByPID", "u");
                writer.WriteUInt32((uint)Environment.ProcessId);
                call = writer.CreateMessage();
            }

            var path = await _system.CallMethodAsync(call, static (message, _) => message.GetBodyReader().ReadObjectPathAsString()).ConfigureAwait(false);
            await WatchAsync(_system, Login, path, Login + ".Session", "Lock", static (_, _) => true, OnLocked).ConfigureAwait(false);
            await WatchAsync(_system, Login, path, Login + ".Session", "Unlock", static (_, _) => false, OnLocked).ConfigureAwait(false);
        }
        catch (Exception exception) when (exception is DBusExceptionBase or InvalidOperationException or IOException or System.Net.Sockets.SocketException)
        {
            Journal.Note("session", exception is DBusErrorReplyException reply ? reply.ErrorName : exception.GetType().Name);
        }
    }

    private async Task WatchAsync<T>(DBusConnection bus, string service, string path, string iface, string member,
        MessageValueReader<T> read, Action<T> seen)
    {
        try
        {
            _watches.Add(await bus.WatchSignalAsync(service, path, iface, member, read, signal =>
            {
                if (signal.HasValue) seen(signal.Value);
            }, ObserverFlags.None, false).ConfigureAwait(false));
        }
        catch (Exception exception) when (exception is DBusExceptionBase or InvalidOperationException)
        {
            Journal.Note("session", exception.GetType().Name);
        }
    }

    /// <summary>The session bus lives as long as the session: its loss is the session ending.</summary>
    private async Task EndWithBusAsync()
    {
        try
        {
            await session.DisconnectedAsync().ConfigureAwait(false);
        }
        catch (Exception exception) when (exception is not OutOfMemoryException)
        {
            Journal.Note("session", exception.GetType().Name);
        }

        End();
    }

    private void OnLocked(bool locked)
    {
        if (!_disposed) Locked?.Invoke(this, locked);
    }

    private void End()
    {
        if (!_disposed && Interlocked.Exchange(ref _ended, 1) == 0) Ending?.Invoke(this, EventArgs.Empty);
    }

    public void Dispose()
    {
        // Set first, so the session bus closing after this is not taken for the session ending.
        _disposed = true;
        foreach (var watch in _watches) watch.Dispose();
        _watches.Clear();
        _system?.Dispose();
        _system = null;
    }
}
