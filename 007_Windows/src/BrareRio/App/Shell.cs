using System;
using System.IO;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using BrareRio.Linux.Engine;
using Microsoft.UI.Dispatching;
using Microsoft.Windows.AppNotifications;
using Microsoft.Windows.AppNotifications.Builder;

namespace BrareRio.App;

/// <summary>
/// The parts of the process and their order: the engine, the service-status watcher, the tray icon
/// and, when asked for, the window. Everything here runs on the UI thread; what the engine raises
/// elsewhere is queued back to it.
/// </summary>
[SupportedOSPlatform("windows10.0.19041.0")]
internal sealed class Shell : IDisposable
{
    /// <summary>Starts in the notification area, without the window.</summary>
    public const string Background = "--background";

    private static readonly TimeSpan Beat = TimeSpan.FromSeconds(2);

    /// <summary>The notification argument that asks for the WebView2 download.</summary>
    private const string Argument = "action";
    private const string DownloadWebView = "webview2-download";

    /// <summary>
    /// The icon's guid, one per channel. The shell ties a guid to the path of the program that
    /// first used it, which is why the icon falls back to its window identity when it is refused.
    /// </summary>
    private static readonly Guid ProductionIcon = new("2bcf3cef-522e-4ee7-9f30-593a7fabed4a");
    private static readonly Guid DevelopmentIcon = new("54f14a08-f305-427a-9605-5462523db750");

    private readonly CancellationTokenSource _stopping = new();
    private readonly DispatcherQueue _ui;
    private SyncService? _service;
    private ServiceStatusWatcher? _services;
    private TrayIcon? _tray;
    private MainWindow? _window;
    private DispatcherQueueTimer? _beat;
    private TrayStrings _strings = TrayStrings.French;
    private string? _locale;
    private bool _started;
    private int _disposed;

    public Shell(DispatcherQueue ui)
    {
        _ui = ui;
    }

    private static bool Development => Installation.Current.Channel == ClientChannel.Development;

    public void Start(bool background)
    {
        Crashes.Watch();
        Journal.Tidy(null);
        SystemProxy.AnswerWithWindowsCredentials();
        // No start-at-login entry is written here, so the settings page and the diagnostics show
        // the switch off and locked rather than reading a switch that was never set.
        StartupRegistration.Switch = StartupRegistration.Unavailable.Instance;

        _service = new SyncService(Settings(), null);
        _locale = _service.Locale;
        _strings = TrayStrings.For(_locale);
        // The engine raises its events off the UI thread.
        _service.StatusChanged += (_, status) => OnUi(() => Draw(status));
        var watcher = new ServiceStatusWatcher(_service.Drive, Development);
        watcher.Changed += (_, _) => OnUi(Redraw);
        watcher.Start();
        _services = watcher;

        _tray = new TrayIcon(Path.Combine(AppContext.BaseDirectory, "Assets", "Tray"), _strings,
            Development ? DevelopmentIcon : ProductionIcon);
        // Queued rather than run inside the icon's window procedure, so a Quit never destroys the
        // window while it is still answering the click.
        _tray.Opened += (_, _) => OnUi(() => OpenWindow(null));
        _tray.Chosen += (_, command) => OnUi(() => Do(command));
        _tray.GuidRefused += (_, _) => Journal.Note("tray", "the guid was refused again, the window identity stays");

        // The handler goes first: a click on a notice is delivered once the process is registered.
        // Notices are not worth a start that fails, so a refused registration is only noted.
        AppNotificationManager.Default.NotificationInvoked += OnNotice;
        Guarded("notifications", AppNotificationManager.Default.Register);

        _ = _service.StartAsync(_stopping.Token);

        _beat = _ui.CreateTimer();
        _beat.Interval = Beat;
        _beat.IsRepeating = true;
        _beat.Tick += (_, _) => Guarded("beat", Beating);
        _beat.Start();
        // Set last, because OpenWindow refuses to build a window until everything above exists.
        _started = true;
        Redraw();
        // A background start stays in the notification area, unless the first run needs the window.
        if (!background || _service.FirstRun.WantsWindow)
        {
            OnUi(() => OpenWindow(null));
        }
    }

    private static SyncSettings Settings()
    {
        var resolved = ClientEndpoints.Load(AppContext.BaseDirectory, Development);
        return new SyncSettings
        {
            Issuer = resolved.Issuer,
            Drive = resolved.Drive,
            GuidedFirstRun = true,
            FindOtherFamily = PackageFamilies.Other,
        };
    }

    public void Dispose()
    {
        // Only the first call gets through, whether it comes from Quit or from the application's end.
        if (Interlocked.Exchange(ref _disposed, 1) != 0)
        {
            return;
        }
        _beat?.Stop();
        _beat = null;
        // The tray and the watcher go first, so nothing draws while the service is going away.
        _tray?.Dispose();
        _tray = null;
        _services?.Dispose();
        _services = null;
        _window?.Close();
        _window = null;
        // The token is cancelled before the service is disposed, and its source disposed after it.
        _stopping.Cancel();
        _service?.Dispose();
        _service = null;
        AppNotificationManager.Default.NotificationInvoked -= OnNotice;
        Guarded("notifications", AppNotificationManager.Default.Unregister);
        _stopping.Dispose();
    }

    private void Quit()
    {
        Dispose();
        Microsoft.UI.Xaml.Application.Current.Exit();
    }

    // --- the beat ---------------------------------------------------------

    private void Beating()
    {
        var service = _service;
        if (service is null)
        {
            return;
        }
        service.Refresh();
        Draw(service.Status);
    }

    private void Redraw()
    {
        var service = _service;
        if (service is not null)
        {
            Draw(service.Status);
        }
    }

    private void Draw(SyncStatus status)
    {
        var service = _service;
        if (service is null)
        {
            return;
        }
        // A new language swaps the words before the icon and its menu use them.
        var spoken = service.Locale;
        if (spoken != _locale)
        {
            _locale = spoken;
            _strings = TrayStrings.For(spoken);
        }
        var tray = _tray;
        if (tray is null)
        {
            return;
        }
        tray.Strings = _strings;
        tray.Paused = service.Paused;
        tray.Show(TrayPresence.For(status, _strings, service.Refusal, service.Stage,
            service.AwaitingBrowser, _services?.Current?.Banner));
    }

    // --- the tray menu ----------------------------------------------------

    private void Do(TrayCommand command)
    {
        switch (command)
        {
            case TrayCommand.OpenFolder:
                // A root that no longer exists on disk is skipped without a message.
                if (_service?.Root is { } root && Directory.Exists(root))
                {
                    new WindowsDesktop().ShowFolder(root);
                }
                break;
            case TrayCommand.OpenWindow:
                OpenWindow(null);
                break;
            case TrayCommand.Settings:
                OpenWindow("settings");
                break;
            case TrayCommand.PauseForAnHour:
                _service?.PauseUntil(DateTimeOffset.UtcNow + PauseLengths.Hour);
                break;
            case TrayCommand.PauseUntilTomorrow:
                // Morning is reckoned in the local time zone; the instant passed on stays in UTC.
                _service?.PauseUntil(PauseLengths.UntilTomorrowMorning(DateTimeOffset.UtcNow, TimeZoneInfo.Local));
                break;
            case TrayCommand.Resume:
                _service?.ResumeNow();
                break;
            case TrayCommand.Quit:
                Quit();
                break;
        }
        Redraw();
    }

    // --- the window -------------------------------------------------------

    private void OpenWindow(string? view)
    {
        if (!_started || _service is not { } service)
        {
            return;
        }
        // The window cannot come up without WebView2, which is one per machine and not ours to
        // carry; sync goes on, and the user is told where to get it.
        if (WebViewRuntime.Version() is null)
        {
            SayWebViewMissing();
            return;
        }
        _ = ShowAsync(service, view);
    }

    private async Task ShowAsync(SyncService service, string? view)
    {
        MainWindow? window = null;
        try
        {
            if (_window is null)
            {
                var created = new MainWindow(service, _services);
                // A WinUI window cannot be shown again once closed, so the next open builds a new one.
                created.Closed += (_, _) =>
                {
                    if (ReferenceEquals(_window, created))
                    {
                        _window = null;
                        service.WindowOpen = false;
                    }
                };
                _window = created;
            }
            window = _window;
            service.WindowOpen = true;
            _services?.Nudge();
            await window.ShowAsync(view).ConfigureAwait(true);
        }
        // A window that will not open must not take the sync with it; it is closed, and the next
        // click builds it anew.
        catch (Exception ex) when (ex is not OutOfMemoryException)
        {
            Journal.Note("window", ex);
            window?.Close();
        }
    }

    private void SayWebViewMissing()
    {
        var notice = new AppNotificationBuilder()
            .AddText(_strings.WebViewMissing)
            .AddButton(new AppNotificationButton(_strings.WebViewDownload).AddArgument(Argument, DownloadWebView))
            .BuildNotification();
        AppNotificationManager.Default.Show(notice);
    }

    private void OnNotice(AppNotificationManager sender, AppNotificationActivatedEventArgs args)
    {
        if (args.Arguments.TryGetValue(Argument, out var action) && action == DownloadWebView)
        {
            WebViewRuntime.OpenDownload();
        }
    }

    // --- threading --------------------------------------------------------

    private void OnUi(Action action)
    {
        _ui.TryEnqueue(() => Guarded("interface", action));
    }

    private static void Guarded(string topic, Action action)
    {
        try
        {
            action();
        }
        // A click or a beat must not take the whole application down.
        catch (Exception ex) when (ex is not OutOfMemoryException)
        {
            Journal.Note(topic, ex);
        }
    }
}
