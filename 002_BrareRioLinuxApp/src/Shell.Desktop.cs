using BrareRio.Linux.Engine;
using BrareRio.Linux.Keyring;
using BrareRio.Linux.Portals;
using BrareRio.Linux.Tray;
using Tmds.DBus.Protocol;

namespace BrareRio.Linux.App;

/// <summary>The desktop around the engine: the session bus, the tray, the session, the portals.</summary>
internal sealed partial class Shell
{
    /// <summary>The settings the program runs with, for the forms that read the engine without running it.</summary>
    internal static SyncSettings ExportSettings() => Settings();

    /// <summary>
    /// Starting with the login: the Background portal inside Flatpak, where an autostart entry
    /// would stay in the sandbox; an XDG autostart entry everywhere else.
    /// </summary>
    internal static IStartupSwitch StartupSwitch(DBusConnection? bus)
    {
        if (!System.IO.File.Exists("/.flatpak-info"))
        {
            // .NET reads ApplicationData from XDG_CONFIG_HOME, ~/.config without it; unverified,
            // since a folder not made yet reads as empty otherwise.
            var config = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify);
            return new StartupRegistration.AutostartFile(
                System.IO.Path.Combine(config, "autostart", AppId + ".desktop"),
                string.Join(' ', BackgroundStartup.CommandLine));
        }

        var english = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "en";
        return bus is null
            ? StartupRegistration.Unavailable.Instance
            : new BackgroundStartup(bus, System.IO.Path.Combine(Installation.Current.DataFolder, "startup"),
                english ? "Keeps your Miritia Drive folder in sync from the moment you sign in"
                    : "Synchronise votre dossier Miritia Drive dès l’ouverture de la session");
    }

    /// <summary>
    /// Without a session bus, tray or portal the program carries on without them: the window,
    /// the notices and the sync do not need them.
    /// </summary>
    private async System.Threading.Tasks.Task StartDesktopAsync()
    {
        // Set before the first wait, since a window opened meanwhile reads it.
        StartupRegistration.Switch = StartupSwitch(null);
        DBusConnection? bus = null;
        try
        {
            bus = new DBusConnection(DBusAddress.Session ?? throw new InvalidOperationException("no session bus"));
            await bus.ConnectAsync().ConfigureAwait(true);
        }
        catch (Exception ex) when (ex is DBusExceptionBase or InvalidOperationException or System.IO.IOException
                                       or System.Net.Sockets.SocketException)
        {
            Journal.Note("bureau", ex.GetType().Name);
            bus?.Dispose();
            bus = null;
        }

        // Dispose may have run while the bus was connecting; each step below checks again.
        if (Gone)
        {
            bus?.Dispose();
            return;
        }

        if (bus is not null)
        {
            _bus = bus;
            await StartTrayAsync(bus).ConfigureAwait(true);
            if (Gone) return;

            var session = new SessionMonitor(bus);
            session.Ending += OnSessionEnding;
            session.Locked += OnSessionLocked;
            _session = session;
            await session.StartAsync().ConfigureAwait(true);

            var flatpak = await FlatpakPortal.StartAsync(bus).ConfigureAwait(true);
            if (Gone)
            {
                flatpak?.Dispose();
                return;
            }

            if (flatpak is not null)
            {
                flatpak.NewerInstalled += OnUpdateInstalled;
                _flatpak = flatpak;
            }

            if (_facts is { } facts) await facts.ReadPortalsAsync(bus).ConfigureAwait(true);
            StartupRegistration.Switch = StartupSwitch(bus);
        }

        await StartWithSessionOnceAsync().ConfigureAwait(true);
    }

    private bool Gone => Volatile.Read(ref _disposed) != 0;

    private async System.Threading.Tasks.Task StartTrayAsync(DBusConnection bus)
    {
        var tray = new StatusNotifier(bus, TrayIcons.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "tray")));
        tray.Activated += OnTrayActivated;
        tray.Command += OnTrayCommand;
        tray.Opening += (_, _) => OnUi(Redraw);
        try
        {
            await tray.StartAsync().ConfigureAwait(true);
        }
        catch (Exception ex) when (ex is DBusExceptionBase or InvalidOperationException)
        {
            Journal.Note("tray", Portal.Failure(ex));
            await tray.DisposeAsync().ConfigureAwait(true);
            return;
        }

        if (Gone)
        {
            await tray.DisposeAsync().ConfigureAwait(true);
            return;
        }

        _tray = tray;
        Redraw();
    }
}
