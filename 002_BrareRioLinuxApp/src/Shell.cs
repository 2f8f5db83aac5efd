/*
 * Runs the desktop client as a GTK application around the sync service. The constructor registers
 * the command-line options and lifecycle handlers. Startup builds the keyring, service, page
 * scheme, notifier, status watcher and SIGTERM handler, then starts a two-second GLib timer that
 * detects sleep, announces installed updates and redraws the tray. Callbacks from other threads
 * reach the shared fields through OnUi, which posts them to the UI context captured at startup,
 * and Guarded logs anything they throw. Quit and shutdown both end in Dispose, which tears
 * everything down at most once.
 */
using System.Runtime.InteropServices;

using Gio;
using GLib;
using Gtk;
using BrareRio.Core.Index;
using BrareRio.Linux.Engine;
using BrareRio.Linux.Keyring;
using BrareRio.Linux.Portals;
using BrareRio.Linux.Tray;

namespace BrareRio.Linux.App;

internal sealed partial class Shell : IDisposable
{
    /// <summary>
    /// Option names tested by Options; Window also serves as the journal topic when the window
    /// fails to open.
    /// </summary>
    public const string Window = "window";
    public const string Background = "background";

    /// <summary>
    /// Thirty beats of 2000 ms make the one-minute period between installed-update checks.
    /// </summary>
    private const uint BeatMilliseconds = 2000;
    /// <summary>
    /// A suspend shorter than this is not reported as a wake.
    /// </summary>
    private static readonly System.TimeSpan Slept = System.TimeSpan.FromSeconds(20);

    private readonly CancellationTokenSource _stopping = new();
    private readonly Gtk.Application _app;

    /// <summary>
    /// Null until Start runs; OnUi then runs actions inline.
    /// </summary>
    private SynchronizationContext? _ui;
    private SyncService? _service;
    private ServiceStatusWatcher? _services;
    private PageScheme? _page;
    private MainWindow? _window;
    private Notifier? _notifier;
    private StatusNotifier? _tray;
    private Tmds.DBus.Protocol.DBusConnection? _bus;
    private SessionMonitor? _session;
    private SecretKeyring? _keyring;
    private Gio.NetworkMonitor? _network;
    private Gio.PowerProfileMonitor? _power;
    private PosixSignalRegistration? _terminate;
    private HostFacts? _facts;
    private FlatpakPortal? _flatpak;
    private InstalledUpdates? _updates;
    /// <summary>
    /// Counts beats only while no update has been announced, because the check short-circuits on
    /// _updateSaid.
    /// </summary>
    private int _updateBeats;
    private bool _updateSaid;
    private TrayStrings _strings = TrayStrings.French;
    private string? _locale;
    /// <summary>
    /// GLib source id of the beat timer; zero means no timer.
    /// </summary>
    private uint _beat;
    /// <summary>
    /// Monotonic timestamp and wall time of the previous beat, compared in Beating to measure
    /// sleep.
    /// </summary>
    private long _beatAt;
    private DateTimeOffset _beatWall;
    /// <summary>
    /// Set only at the end of Start, so OpenWindow does nothing during an incomplete startup.
    /// </summary>
    private bool _started;
    private bool _answered;
    private bool _background;
    /// <summary>
    /// An int rather than a bool so Interlocked.Exchange can claim teardown.
    /// </summary>
    private int _disposed;

    public Shell()
    {
        // WebKitGTK must be born before GTK opens the display.
        WebKit.Module.Initialize();

        // Only English gets English descriptions; every other UI language gets French.
        var english = "en".Equals(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase);
        _app = Gtk.Application.New(AppId, ApplicationFlags.DefaultFlags);
        _app.AddMainOption(Window, 0, OptionFlags.None, OptionArg.None,
            english ? "Open the Miritia Drive window" : "Ouvre la fenêtre de Miritia Drive", null);
        _app.AddMainOption(Background, 0, OptionFlags.None, OptionArg.None,
            english ? "Start in the notification area" : "Démarre dans la zone de notification", null);
        _app.OnStartup += (_, _) => Guarded("lancement", Start);
        // The return value follows GLib's convention: negative continues startup, zero or positive
        // exits with that status.
        _app.OnHandleLocalOptions += (_, e) => Options(e.Options.Contains(Background));
        _app.OnActivate += (_, _) => Guarded("activation", Activated);
        _app.OnShutdown += (_, _) => Dispose();
    }

    /// <summary>The identity this window was launched under; a dev client keeps its own state beside the real one.</summary>
    public static string AppId =>
        Installation.Current.Channel != ClientChannel.Production ? "com.brarerio.Drive.Devel" : "com.brarerio.Drive";
    /// <summary>
    /// Development endpoints need exactly the Development channel, while the Devel AppId covers any
    /// non-Production channel.
    /// </summary>
    public static bool Development => Installation.Current.Channel == ClientChannel.Development;

    public int Run(string[] args)
    {
        // RunWithSynchronizationContext makes every UI callback this
        // process raises (polls, tray taps, the watcher) come back here,
        // so the UI is always touched from one thread.
        var argv = new[] { "miritia-drive" }.Concat(args).ToArray();
        return _app.RunWithSynchronizationContext(argv);
    }

    public void Dispose()
    {
        // The flag is set even when Start never ran, so any later call also returns without
        // tearing down.
        if (Interlocked.Exchange(ref _disposed, 1) != 0 || _ui is null)
            return;
        DebugTrace.Note("arrêt", "en cours");
        // The timer goes first, so Beating cannot fire against fields being cleared below.
        if (_beat != 0)
        {
            GLib.Functions.SourceRemove(_beat);
            _beat = 0;
        }

        _terminate?.Dispose();
        _terminate = null;
        // Tray disposal is started but not awaited.
        _ = _tray?.DisposeAsync();
        _tray = null;
        _session?.Dispose();
        _session = null;
        _flatpak?.Dispose();
        _flatpak = null;
        _services?.Dispose();
        _services = null;
        _window?.Close();
        _window = null;
        // Cancel before disposing the service, so the loop from StartAsync sees the stop; the
        // source itself is disposed only after everything using its token.
        _stopping.Cancel();
        _service?.Dispose();
        _service = null;
        _page?.Dispose();
        _page = null;
        _bus?.Dispose();
        _bus = null;
        _stopping.Dispose();
        DebugTrace.Note("arrêt", "fait");
        DebugTrace.Flush();
    }

    /// <summary>
    /// Dispose runs first, so the shutdown handler's second Dispose call returns at once.
    /// </summary>
    private void Quit()
    {
        Dispose();
        _app.Quit();
    }

    // --- Start ------------------------------------------------------------

    private static SyncSettings Settings()
    {
        var resolved = ClientEndpoints.Load(AppContext.BaseDirectory, Development);
        return new SyncSettings
        {
            Issuer = resolved.Issuer,
            Drive = resolved.Drive,
            GuidedFirstRun = true,
            FindOtherFamily = PackageFamilies.Other
        };
    }

    private void Start()
    {
        // Start runs inside RunWithSynchronizationContext, so this is the GLib-backed context that
        // OnUi posts to.
        _ui = SynchronizationContext.Current;
        _app.Hold();                                   // keep a background process alive window-less
        Crashes.Watch();
        Installation.Current.Claim();
        Journal.Tidy(null);
        SystemProxy.AnswerWithWindowsCredentials();

        _keyring = new SecretKeyring(Installation.Current.CredentialTarget);
        // Set before the service is constructed, so token files opened from here on use the
        // keyring.
        ProtectedTokenFile.Keyring = _keyring;
        WatchConditions();
        _service = new SyncService(Settings(), null);
        _locale = _service.Locale;
        _strings = TrayStrings.For(_locale);
        _page = new PageScheme(_service, System.IO.Path.Combine(AppContext.BaseDirectory, "web"));
        // Lambdas, so each read reports the keyring and tray as they are at that moment, null
        // while either is missing.
        _facts = new HostFacts(() => _keyring?.Available, () => _tray?.Registered);
        _notifier = new Notifier(_app);

        // These action names are what notifications target; SayUpdated passes "open-about".
        var openActivity = SimpleAction.New("open-activity", null);
        openActivity.OnActivate += (_, _) => Guarded("notification", () => OpenWindow("activity"));
        _app.AddAction(openActivity);
        var openAbout = SimpleAction.New("open-about", null);
        openAbout.OnActivate += (_, _) => Guarded("notification", () => OpenWindow("about"));
        _app.AddAction(openAbout);
        AddExplorer();
        // Without the Flatpak portal no newer version is ever reported.
        _updates = new InstalledUpdates(() => _flatpak?.Newer ?? false, RestartAsync);
        // Status may change off the UI thread, so drawing is marshalled.
        _service.StatusChanged += (_, status) => OnUi(() => Draw(status));
        _service.Recorded += (_, line) => _notifier?.Saw(line);
        var scan = new ServiceStatusWatcher(_service.Drive, Development);
        scan.Changed += (_, _) => OnUi(() =>
        {
            // Read afresh because Dispose may already have cleared the service when the posted
            // action runs.
            var service = _service;
            if (service is not null) Draw(service.Status);
        });
        scan.Start();
        _services = scan;

        // Answered on the UI thread, where Quit may run.
        _terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
        {
            // Cancelling the default termination keeps the process alive long enough for Quit to
            // tear down in order.
            context.Cancel = true;
            DebugTrace.Note("arrêt", "SIGTERM");
            OnUi(Quit);
        });

        // Not awaited; the token is cancelled by Dispose.
        _service.StartAsync(_stopping.Token);

        _ = StartDesktopAsync();
        CodePreload.Start();
        // Baseline for the first beat's sleep measurement.
        _beatAt = System.Diagnostics.Stopwatch.GetTimestamp();
        _beatWall = DateTimeOffset.UtcNow;
        // The callback returns true so the timer repeats, and Guarded keeps one failing beat from
        // stopping it.
        _beat = GLib.Functions.TimeoutAdd(0, BeatMilliseconds,
            () => { Guarded("battement", Beating); return true; });
        _started = true;
    }

    private static async System.Threading.Tasks.Task StartWithSessionOnceAsync()
    {
        // Offered once per data folder and only for production; the mark file records the outcome
        // ("on" or "off") so later starts skip it.
        if (Installation.Current.Channel != ClientChannel.Production)
            return;

        var mark = System.IO.Path.Combine(Installation.Current.DataFolder, "startup-offered");
        try
        {
            if (System.IO.File.Exists(mark))
                return;
            var state = await StartupRegistration.Switch.SetAsync(true).ConfigureAwait(false);
            DebugTrace.Note("démarrage auto",
                state.Enabled ? "activé" : "refusé");
            await System.IO.File.WriteAllTextAsync(mark, state.Enabled ? "on" : "off")
                .ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is System.IO.IOException or UnauthorizedAccessException)
        {
            Journal.Note("startup", ex);
        }
    }

    private void SayUpdated()
    {
        if (_updateSaid)
            return;
        _updateSaid = true;
        // Falls back to French before the service reports a locale.
        _notifier?.Say(Text.Updated(_locale ?? "fr"), "open-about");
    }

    private async System.Threading.Tasks.Task RestartAsync()
    {
        DebugTrace.Note("mise à jour", "redémarrage");
        // ConfigureAwait(true) resumes on the UI context; Quit is still routed through OnUi.
        if (_flatpak is not null)
            await _flatpak.RestartLatestAsync(["miritia-drive", "--restarted", "--window"])
                .ConfigureAwait(true);
        else
        {
            // Prefers the system install path and falls back to this process's own executable.
            var start = new System.Diagnostics.ProcessStartInfo(
                System.IO.File.Exists("/usr/bin/miritia-drive")
                    ? "/usr/bin/miritia-drive" : Environment.ProcessPath!)
            { UseShellExecute = false };
            start.ArgumentList.Add("--restarted");
            start.ArgumentList.Add("--window");
            // Disposing the Process object leaves the started process running.
            System.Diagnostics.Process.Start(start)?.Dispose();
        }
        OnUi(Quit);
    }

    private void WatchConditions()
    {
        // If either monitor fails, the method returns before Probe and the change handler are
        // installed.
        try { _network = NetworkMonitorHelper.GetDefault(); _power = PowerProfileMonitorHelper.DupDefault(); }
        catch (Exception ex)
            when (ex is GException or DllNotFoundException or EntryPointNotFoundException)
        {
            Journal.Note("conditions", ex); return;
        }

        SystemConditions.Probe = () => new TransferConditions
        {
            Offline = !_network.GetNetworkAvailable(),
            Metered = _network.GetNetworkMetered(),
            SavingEnergy = _power?.GetPowerSaverEnabled() ?? false
        };

        // Logs the new state and tells listeners to re-probe.
        _network.OnNetworkChanged += (_, e) =>
        {
            DebugTrace.Note("réseau", !e.NetworkAvailable ? "absent"
                : _network.GetNetworkMetered() ? "limité" : "libre");
            SystemConditions.Notify();
        };
    }

    // --- life -------------------------------------------------------------

    private int Options(bool background)
    {
        _background = background;       // answered in Activated, before the window exists
        // A registration that fails or throws ends the launch with status 1.
        try { if (!_app.Register(null)) return 1; }
        catch (GException ex) { Journal.Note("lancement", ex); return 1; }
        if (_explorer is { } line) return HandExplorer(line);
        // A second launch with --background exits 0 because the primary instance already runs;
        // otherwise -1 lets GApplication continue and forward activation to the primary.
        return _app.GetIsRemote() && _background ? 0 : -1;
    }

    private void Activated()
    {
        // Only the first activation honours --background; later ones, such as a second launch,
        // always open the window.
        var first = !_answered;
        _answered = true;
        // A first run that wants the window overrides the background start.
        if (first && _background && _service?.FirstRun.WantsWindow != true)
            return;              // background boot: stay a tray app
        OpenWindow(null);
    }

    // --- the beat ---------------------------------------------------------

    /// <summary>A gap between the wall clock and the monotonic clock longer than
    /// <see cref="Slept"/> is taken for a sleep.</summary>
    private void Beating()
    {
        var service = _service;
        if (service is null)
            return;

        var at = System.Diagnostics.Stopwatch.GetTimestamp();
        var wall = DateTimeOffset.UtcNow;
        // The monotonic clock does not advance while suspended, so the difference is time slept; a
        // wall gain of 65 s against 2 s elapsed gives 63 s, above 20 s, so a wake is reported.
        var paused = wall - _beatWall - System.Diagnostics.Stopwatch.GetElapsedTime(_beatAt, at);
        if (paused > Slept)
        {
            DebugTrace.Note("veille", "réveil");
            service.Resumed();
            _services?.Nudge();
        }

        _beatAt = at;
        _beatWall = wall;
        // Every thirtieth beat, until the update has been announced.
        if (!_updateSaid && ++_updateBeats % 30 == 0
            && _updates?.Newer() == true)
        {
            DebugTrace.Note("mise à jour", "installée, redémarrage attendu");
            SayUpdated();
        }
        // Refresh before drawing, so the tray shows this beat's status.
        service.Refresh();
        Draw(service.Status);
        try { _notifier?.Tick(service, _strings); }
        // A broken notice must never take the whole service beat down
        catch (Exception ex) when (ex is not OutOfMemoryException)
        {
            Journal.Note("notifications", ex.GetType().Name); // the text could carry paths
        }
    }

    private void Draw(BrareRio.Linux.Engine.SyncStatus status)
    {
        var service = _service;
        if (service is null)
            return;

        var spoken = service.Locale;
        // Tray strings are rebuilt only when the service's locale changes.
        if (spoken is not null && spoken != _locale)
        {
            _locale = spoken;
            _strings = TrayStrings.For(spoken);
        }

        var tray = _tray;
        // No tray registered yet; nothing to draw.
        if (tray is null)
            return;
        tray.SetMenu(TrayMenu.For(_strings, service.Paused));
        tray.Show(TrayPresence.For(status, _strings, service.Refusal, service.Stage,
            service.AwaitingBrowser, _services?.Current?.Banner));
    }

    // --- the tray menu ----------------------------------------------------

    private void Do(TrayCommand command)
    {
        switch (command)
        {
            case TrayCommand.OpenFolder:
                // Only an existing folder is shown.
                if (_service?.Root is { } root && System.IO.Directory.Exists(root))
                    GtkDesktop.Instance.ShowFolder(root);
                break;
            case TrayCommand.OpenWindow: OpenWindow("activity"); break;
            case TrayCommand.Settings: OpenWindow("settings"); break;
            case TrayCommand.PauseForAnHour:
                _service?.PauseUntil(DateTimeOffset.UtcNow + PauseLengths.Hour);
                DebugTrace.Note("pause", "1 h");
                break;
            case TrayCommand.PauseUntilTomorrow:
                // The local time zone decides when tomorrow morning is.
                _service?.PauseUntil(PauseLengths.UntilTomorrowMorning(
                    DateTimeOffset.UtcNow, TimeZoneInfo.Local));
                DebugTrace.Note("pause", "jusqu'à demain");
                break;
            case TrayCommand.Resume:
                _service?.ResumeNow();
                DebugTrace.Note("pause", "reprise");
                break;
            case TrayCommand.Quit:
                DebugTrace.Note("arrêt", "Quitter");
                Quit();
                break;
        }
    }

    /// <summary>
    /// Tray events are marshalled to the UI thread before touching the window or the service.
    /// </summary>
    private void OnTrayActivated(object? sender, EventArgs e) =>
        OnUi(() => OpenWindow(null));

    private void OnTrayCommand(object? sender, TrayCommand command) =>
        OnUi(() => Do(command));

    private void Redraw()
    {
        var service = _service;
        if (service is not null)
            Draw(service.Status);
    }

    private void OnSessionEnding(object? sender, EventArgs e)
    {
        DebugTrace.Note("arrêt", "fin de session");
        OnUi(Quit);
    }

    /// <summary>
    /// Set directly, without OnUi.
    /// </summary>
    private void OnSessionLocked(object? sender, bool locked)
    {
        var service = _service;
        if (service is not null)
            service.SessionLocked = locked;
    }

    private void OnUpdateInstalled(object? sender, EventArgs e) =>
        OnUi(SayUpdated);

    // --- the window -------------------------------------------------------

    private void OpenWindow(string? view)
    {
        // Activation before startup completes shows nothing.
        if (!_started || _service is not { } service || _page is not { } page)
            return;

        try
        {
            if (_window is null)
            {
                var window = new MainWindow(
                    _app, service, _services, page, _updates, () => _facts?.Read() ?? new Dictionary<string, string>());
                // A late Closed from a replaced window must not clear the newer one.
                window.Closed += (_, _) =>
                {
                    if (ReferenceEquals(_window, window))
                    {
                        _window = null;
                        service.WindowOpen = false;
                    }
                };
                _window = window;
            }

            // Marked on every show, including reuse of an existing window.
            service.WindowOpen = true;
            _services?.Nudge();
            _window.Show(view);
        }
        // A window that will not open must not take the folder sync along
        // with it; leave the tray and let the next click rebuild it.
        catch (Exception ex) when (ex is not OutOfMemoryException)
        {
            Journal.Note(Window, ex);
            // Dropping the reference lets the next OpenWindow build a fresh window.
            _window = null;
        }
    }

    // --- threading --------------------------------------------------------

    private void OnUi(System.Action action)
    {
        var ui = _ui;
        // Inline when already on the UI thread or before the context exists; otherwise queued, so
        // the action runs later.
        if (ui is null || SynchronizationContext.Current == ui)
            Guarded("interface", action);
        else
            ui.Post(_ => Guarded("interface", action), null);
    }

    /// <summary>
    /// Catches everything except OutOfMemoryException and records it in both the journal and the
    /// debug trace.
    /// </summary>
    private static void Guarded(string topic, System.Action action)
    {
        try { action(); }
        // A click or a timer must not take the whole application down.
        catch (Exception ex) when (ex is not OutOfMemoryException) { Journal.Note(topic, ex); DebugTrace.Note(topic, ex); }
    }
}
