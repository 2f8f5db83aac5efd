using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.Web.WebView2.Core;
using HWND = global::Windows.Win32.Foundation.HWND;
using Journal = BrareRio.Linux.Engine.Journal;
using PickerLocationId = global::Windows.Storage.Pickers.PickerLocationId;

namespace BrareRio.App;

/// <summary>The one window. Everything a person does with their cloud lives in it, as a page.</summary>
[global::System.Runtime.Versioning.SupportedOSPlatform("windows10.0.19041.0")]
public sealed partial class MainWindow : global::Microsoft.UI.Xaml.Window, global::System.IDisposable {
    /// <summary>Where the page believes it is.</summary>
    public const string Origin = "https://" + HostName;

    private const string HostName = "app.brarerio.invalid";

    /// <summary>The most a response body is read whole.</summary>
    public const int MaxBody = 64 << 20;

    private static readonly global::Windows.Graphics.SizeInt32 StartSize = new(1100, 760);
    private static readonly global::Windows.Graphics.SizeInt32 Smallest = new(900, 620);
    private static readonly global::System.TimeSpan TransferBeat = global::System.TimeSpan.FromMilliseconds(500);

    private readonly global::BrareRio.Linux.Engine.SyncService _service;
    private readonly global::BrareRio.Linux.Engine.ServiceStatusWatcher? _services;
    private readonly global::BrareRio.Linux.Engine.WebBridge _bridge;
    private readonly global::System.Net.Http.HttpClient _api = global::BrareRio.Linux.Engine.ClientHttp.Create(null, global::System.TimeSpan.FromSeconds(100));
    private global::Microsoft.UI.Dispatching.DispatcherQueueTimer? _transferTimer;
    private int _transfersDirty;

    private string? _view;
    private bool _ready;
    private Task? _preparing;
    private bool _loaded;
    private bool _sized;
    private bool _closed;

    public MainWindow(global::BrareRio.Linux.Engine.SyncService service,
                      global::BrareRio.Linux.Engine.ServiceStatusWatcher? services = null) {
        global::System.ArgumentNullException.ThrowIfNull(service);
        _service = service;
        _services = services;
        _bridge = new global::BrareRio.Linux.Engine.WebBridge(service, null, PickFolderAsync, null) {
            PickSaveFile = PickSaveFileAsync,
            WebViewVersion = global::BrareRio.App.WebViewRuntime.Version,
            StatusWatcher = services,
        };
        this.InitializeComponent();
        this.Title = "BrareRio";
        Dress();
        this.Closed += OnClosed;
        _service.StatusChanged += OnStatusChanged;
        _service.Transfers.Changed += OnTransfersChanged;
        if (_services is not null) {
            _services.Changed += OnServicesChanged;
        }
    }

    /// <summary>Dark titlebar everywhere it exists, so nothing above WebView2 flashes white at anyone.</summary>
    /// <remarks>Before Windows 11 the caption is also darkened through DWM.</remarks>
    private void Dress() {
        var frame = Frame();
        frame.SetIcon(global::System.IO.Path.Combine(global::System.AppContext.BaseDirectory, "Assets", "Miritia.ico"));
        if (frame.Presenter is global::Microsoft.UI.Windowing.OverlappedPresenter presenter) {
            // Defaults stated rather than inherited, so a future WinUI change cannot quietly take resizing away.
            presenter.IsResizable = true;
            presenter.IsMaximizable = true;
            presenter.IsMinimizable = true;
        }
        if (global::Microsoft.UI.Windowing.AppWindowTitleBar.IsCustomizationSupported()) {
            var bar = frame.TitleBar;
            // Gray 900 both ways, so the titlebar does not change when focus does; the text steps back by
            // one rank when unfocused.
            var dark = global::Windows.UI.Color.FromArgb(0xFF, 0x11, 0x18, 0x27); // gray-900 #111827
            var text = global::Windows.UI.Color.FromArgb(0xFF, 0xE5, 0xE7, 0xEB); // gray-200 #E5E7EB
            var dim = global::Windows.UI.Color.FromArgb(0xFF, 0x9C, 0xA3, 0xAF); // gray-400 #9CA3AF
            bar.BackgroundColor = dark;
            bar.InactiveBackgroundColor = dark;
            bar.ForegroundColor = text;
            bar.InactiveForegroundColor = dim;
            bar.ButtonBackgroundColor = dark;
            bar.ButtonInactiveBackgroundColor = dark;
            bar.ButtonForegroundColor = text;
            bar.ButtonInactiveForegroundColor = dim;
            bar.ButtonHoverBackgroundColor = global::Windows.UI.Color.FromArgb(0xFF, 0x1F, 0x29, 0x37); // gray-800 #1F2937
            bar.ButtonHoverForegroundColor = text;
            bar.ButtonPressedBackgroundColor = global::Windows.UI.Color.FromArgb(0xFF, 0x37, 0x41, 0x51); // gray-700 #374151
            bar.ButtonPressedForegroundColor = text;
        }
        if (!global::System.OperatingSystem.IsWindowsVersionAtLeast(10, 0, Windows11, 0)) {
            DarkCaption();
        }
    }

    private const int Windows11 = 22000;

    private unsafe void DarkCaption() {
        var dark = 1;
        var result = global::Windows.Win32.PInvoke.DwmSetWindowAttribute(
            new HWND(Handle()), global::Windows.Win32.Graphics.Dwm.DWMWINDOWATTRIBUTE.DWMWA_USE_IMMERSIVE_DARK_MODE,
            &dark, sizeof(int));
        if (result.Failed) {
            Journal.Note("window", $"dark caption 0x{result.Value:X8}");
        }
    }

    /// <summary>Starts at a set size and keeps a minimum, both given in DIPs and scaled to the window's display.</summary>
    private void Size() {
        var frame = Frame();
        var scale = Scale();
        frame.Resize(new global::Windows.Graphics.SizeInt32(Scaled(StartSize.Width, scale), Scaled(StartSize.Height, scale)));
        if (frame.Presenter is global::Microsoft.UI.Windowing.OverlappedPresenter presenter) {
            presenter.PreferredMinimumWidth = Scaled(Smallest.Width, scale);
            presenter.PreferredMinimumHeight = Scaled(Smallest.Height, scale);
        }
    }

    private static int Scaled(int dips, double scale) => (int)Math.Round(dips * scale);

    private double Scale() {
        // The DPI of whatever display the window is on now.
        var dpi = global::Windows.Win32.PInvoke.GetDpiForWindow(new HWND(Handle()));
        return dpi is 0 ? 1.0 : dpi / 96d;
    }

    private IntPtr Handle() => global::WinRT.Interop.WindowNative.GetWindowHandle(this);

    private AppWindow Frame() => AppWindow.GetFromWindowId(global::Microsoft.UI.Win32Interop.GetWindowIdFromWindow(Handle()));

    /// <summary>Puts the window on the screen, optionally on one of the page's own tabs.</summary>
    public async Task ShowAsync(string? view = null) {
        if (view is not null && global::BrareRio.Linux.Engine.WebBridge.Views.Contains(view)) _view = view;
        Activate();
        if (!_sized) { Size(); _sized = true; }
        if (!_ready) {
            await (_preparing ??= PrepareAsync()).ConfigureAwait(true);
            return;
        }
        if (view is not null) Navigate(view);
    }

    private void Navigate(string view) {
        var core = View.CoreWebView2;
        if (core is null) return;
        if (!_loaded) {
            core.Navigate(Address(view));
            return;
        }
        var message = global::BrareRio.Linux.Engine.WebBridge.Navigate(view);
        if (message is not null) Post(core, message);
    }

    private static string Address(string? view) => view is null or "activity" ? Origin + "/index.html" : $"{Origin}/index.html#/{view}";

    private async Task PrepareAsync() {
        await View.EnsureCoreWebView2Async();
        var core = View.CoreWebView2
            ?? throw new global::System.InvalidOperationException("the WebView did not come up, so the window has no page to put in it");
        core.Settings.AreDevToolsEnabled = Debug;
        core.Settings.AreDefaultContextMenusEnabled = Debug;
        core.Settings.IsWebMessageEnabled = true;
        core.Settings.AreBrowserAcceleratorKeysEnabled = false;
        core.Settings.IsGeneralAutofillEnabled = false;
        core.Settings.IsPasswordAutosaveEnabled = false;
        core.Settings.IsStatusBarEnabled = false;
        core.WebMessageReceived += OnWebMessage;
        core.NewWindowRequested += OnNewWindow;
        core.NavigationStarting += OnNavigating;
        core.NavigationCompleted += OnNavigated;
        core.AddWebResourceRequestedFilter(Origin + "/*", CoreWebView2WebResourceContext.All);
        core.WebResourceRequested += OnRequested;
        core.Navigate(Address(_view));
        _ready = true;
    }

    private void OnNavigated(global::Microsoft.Web.WebView2.Core.CoreWebView2 sender,
                             global::Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs args) {
        _loaded = args.IsSuccess;
    }

    /// <summary>Whether WebView2's own developer tools are reachable. Off in the shipped program.</summary>
    private static bool Debug {
        get {
            #if DEBUG
            return global::System.Diagnostics.Debugger.IsAttached;
            #else
            return false;
            #endif
        }
    }

    /// <summary>The one way the page returns messages, and it asks only of its own origin and frame.</summary>
    private void OnWebMessage(global::Microsoft.Web.WebView2.Core.CoreWebView2 sender,
                              global::Microsoft.Web.WebView2.Core.CoreWebView2WebMessageReceivedEventArgs args) {
        // Source rather than the message, and before anything is looked at: only our origin may say
        // anything to us, so a message from outside never reaches the code below.
        if (!global::BrareRio.Linux.Engine.WebBridge.ComesFromOurPage(args.Source, Origin)) return;
        _ = AnswerAsync(sender, args.WebMessageAsJson);
    }

    private async Task AnswerAsync(global::Microsoft.Web.WebView2.Core.CoreWebView2 core, string json) {
        try {
            var answer = await _bridge.HandleAsync(json).ConfigureAwait(true);
            if (answer is not null) Post(core, answer);
        } catch (Exception e) when (e is not OutOfMemoryException) {
            Complain(e);
        }
    }

    /// <summary>The WebView may be disposed between the message arriving and the answer being sent.</summary>
    private static void Post(global::Microsoft.Web.WebView2.Core.CoreWebView2 core, string json) {
        try {
            core.PostWebMessageAsJson(json);
        } catch (Exception e) when (e is InvalidOperationException or COMException) {
            // Closing.
        }
    }

    /// <summary>A real folder dialog, parented to this window, returning null where the user cancels.</summary>
    private async Task<string?> PickFolderAsync() {
        var picker = new global::Windows.Storage.Pickers.FolderPicker {
            SuggestedStartLocation = PickerLocationId.Desktop,
        };
        picker.FileTypeFilter.Add("*");
        global::WinRT.Interop.InitializeWithWindow.Initialize(picker, Handle());
        return (await picker.PickSingleFolderAsync())?.Path;
    }

    /// <summary>A save dialog for a ZIP archive, parented to this window, returning null where the user cancels.</summary>
    private async Task<string?> PickSaveFileAsync(string suggested) {
        var picker = new global::Windows.Storage.Pickers.FileSavePicker {
            SuggestedStartLocation = PickerLocationId.Downloads,
            SuggestedFileName = Path.GetFileNameWithoutExtension(suggested),
        };
        picker.FileTypeChoices.Add(_service.Locale == "en" ? "ZIP archive" : "Archive ZIP", [".zip"]);
        global::WinRT.Interop.InitializeWithWindow.Initialize(picker, Handle());
        return (await picker.PickSaveFileAsync())?.Path;
    }

    private void OnNavigating(global::Microsoft.Web.WebView2.Core.CoreWebView2 sender,
                              global::Microsoft.Web.WebView2.Core.CoreWebView2NavigationStartingEventArgs args) {
        if (string.Equals(args.Uri, "about:blank", global::System.StringComparison.OrdinalIgnoreCase)) return;
        // The shell may move through the tabs inside itself and nowhere else; anything else is cancelled
        // here and opened in the default browser.
        if (global::BrareRio.Linux.Engine.WebBridge.ComesFromOurPage(args.Uri, Origin)) return;
        args.Cancel = true;
        OpenOutside(args.Uri);
    }

    /// <summary><c>window.open</c> is denied; the address goes to the default browser instead.</summary>
    private void OnNewWindow(global::Microsoft.Web.WebView2.Core.CoreWebView2 sender,
                             global::Microsoft.Web.WebView2.Core.CoreWebView2NewWindowRequestedEventArgs args) {
        args.Handled = true;
        OpenOutside(args.Uri);
    }

    /// <summary>HTTP(S) only, opened in the default browser.</summary>
    private static void OpenOutside(string address) {
        if (!Uri.TryCreate(address, UriKind.Absolute, out var uri) || uri.Scheme is not ("https" or "http")) return;
        using var process = global::System.Diagnostics.Process.Start(new global::System.Diagnostics.ProcessStartInfo(uri.AbsoluteUri) {
            UseShellExecute = true,
        });
    }

    private void OnStatusChanged(object? sender, global::BrareRio.Linux.Engine.SyncStatus status) => Announce();

    private void OnServicesChanged(object? sender, EventArgs e) => Announce();

    private void Announce() {
        DispatcherQueue.TryEnqueue(() => {
            if (_closed || !_ready) return;
            var core = View.CoreWebView2;
            if (core is not null) Post(core, _bridge.Announce());
        });
    }

    /// <summary>Transfer changes are batched: at most one announcement per beat while they keep coming.</summary>
    private void OnTransfersChanged(object? sender, EventArgs e) {
        if (Interlocked.Exchange(ref _transfersDirty, 1) == 0) {
            DispatcherQueue.TryEnqueue(KickTransfers);
        }
    }

    private void KickTransfers() {
        if (_closed) return;
        if (_transferTimer is null) {
            _transferTimer = DispatcherQueue.CreateTimer();
            _transferTimer.Interval = TransferBeat;
            _transferTimer.IsRepeating = true;
            _transferTimer.Tick += (_, _) => {
                if (Volatile.Read(ref _transfersDirty) == 1) {
                    FlushTransfers();
                    return;
                }
                _transferTimer?.Stop();
            };
        }
        if (!_transferTimer.IsRunning) {
            FlushTransfers();
            _transferTimer.Start();
        }
    }

    private void FlushTransfers() {
        Interlocked.Exchange(ref _transfersDirty, 0);
        if (_closed || !_ready) return;
        var core = View.CoreWebView2;
        if (core is not null) Post(core, _bridge.AnnounceTransfers());
    }

    /// <summary>API calls are forwarded; everything else is served from the packaged page files.</summary>
    private void OnRequested(global::Microsoft.Web.WebView2.Core.CoreWebView2 sender,
                             global::Microsoft.Web.WebView2.Core.CoreWebView2WebResourceRequestedEventArgs args) {
        if (global::BrareRio.Linux.Engine.ApiProxy.TryTarget(args.Request.Uri, Origin, _service.Drive, out var target)) {
            _ = ForwardAsync(sender, args, target, args.GetDeferral());
            return;
        }
        args.Response = Serve(sender, args.Request.Uri);
    }

    private static CoreWebView2WebResourceResponse Serve(CoreWebView2 core, string uri) {
        var root = global::System.IO.Path.Combine(global::System.AppContext.BaseDirectory, "web");
        if (!global::BrareRio.Linux.Engine.PageFiles.TryResolve(uri, Origin, root, out var path) || !File.Exists(path)) {
            return core.Environment.CreateWebResourceResponse(null, (int)HttpStatusCode.NotFound, "Not Found", "Content-Type: text/plain");
        }
        try {
            return core.Environment.CreateWebResourceResponse(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite).AsRandomAccessStream(), (int)HttpStatusCode.OK, "OK", global::BrareRio.Linux.Engine.PageFiles.Headers(path));
        } catch (IOException e) {
            Complain(e);
            return core.Environment.CreateWebResourceResponse(null, (int)HttpStatusCode.InternalServerError, "Error", "Content-Type: text/plain");
        }
    }

    /// <summary>Asks the API and hands the answer back, without the page ever holding the token.</summary>
    /// <remarks>The token is attached here and nowhere else; the page's code never sees it.</remarks>
    private async Task ForwardAsync(global::Microsoft.Web.WebView2.Core.CoreWebView2 core,
                                    global::Microsoft.Web.WebView2.Core.CoreWebView2WebResourceRequestedEventArgs args,
                                    global::System.Uri target, global::Windows.Foundation.Deferral deferral) {
        try {
            args.Response = await CallAsync(core, args.Request, target).ConfigureAwait(true);
        } catch (Exception e) {
            if (e is not ObjectDisposedException and not OperationCanceledException) {
                Complain(e);
            }
            args.Response = core.Environment.CreateWebResourceResponse(null, (int)HttpStatusCode.BadGateway, "Bad Gateway", "Content-Type: text/plain");
        } finally {
            deferral.Complete();
        }
    }

    private async Task<CoreWebView2WebResourceResponse> CallAsync(global::Microsoft.Web.WebView2.Core.CoreWebView2 core,
                                                                  global::Microsoft.Web.WebView2.Core.CoreWebView2WebResourceRequest request,
                                                                  global::System.Uri target) {
        var token = await _service.AccessTokenAsync().ConfigureAwait(true);
        if (token is null) {
            // Without a token there is nothing to forward.
            return core.Environment.CreateWebResourceResponse(null, (int)HttpStatusCode.Unauthorized,
                                                              "Unauthorized", "Content-Type: text/plain");
        }
        using var outgoing = new HttpRequestMessage(new global::System.Net.Http.HttpMethod(request.Method), target);
        outgoing.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        foreach (var (name, value) in request.Headers) {
            if (global::BrareRio.Linux.Engine.ApiProxy.ForwardsRequestHeader(name)) {
                outgoing.Headers.TryAddWithoutValidation(name, value);
            }
        }
        if (request.Content is { } body) {
            outgoing.Content = new StreamContent(body.AsStreamForRead());
            foreach (var (name, value) in request.Headers) {
                if (name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase) && global::BrareRio.Linux.Engine.ApiProxy.ForwardsRequestHeader(name)) {
                    outgoing.Content.Headers.TryAddWithoutValidation(name, value);
                }
            }
        }
        using var answer = await _api.SendAsync(outgoing, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(true);
        var headers = string.Join("\r\n", answer.Headers.Concat(answer.Content.Headers)
                                                        .Where(p => global::BrareRio.Linux.Engine.ApiProxy.ReturnsResponseHeader(p.Key))
                                                        .Select(p => p.Key + ": " + string.Join(", ", p.Value)));
        var responseBody = await BodyAsync(answer).ConfigureAwait(true);
        if (responseBody is null) {
            return core.Environment.CreateWebResourceResponse(null, (int)HttpStatusCode.RequestEntityTooLarge,
                                                              "Too Large", "Content-Type: text/plain");
        }
        return core.Environment.CreateWebResourceResponse(responseBody.AsRandomAccessStream(), (int)answer.StatusCode,
                                                          answer.ReasonPhrase ?? answer.StatusCode.ToString(), headers);
    }

    private static async Task<global::System.IO.MemoryStream?> BodyAsync(global::System.Net.Http.HttpResponseMessage answer) {
        if (answer.Content.Headers.ContentLength is > MaxBody) return null;
        var body = new global::System.IO.MemoryStream();
        var buffer = new byte[64 * 1024];
        await using var incoming = await answer.Content.ReadAsStreamAsync().ConfigureAwait(true);
        while (true) {
            var n = await incoming.ReadAsync(buffer).ConfigureAwait(true);
            if (n <= 0) break;
            if (body.Length + n > MaxBody) {
                await body.DisposeAsync().ConfigureAwait(true);
                return null;
            }
            await body.WriteAsync(buffer.AsMemory(0, n)).ConfigureAwait(true);
        }
        body.Position = 0;
        return body;
    }

    /// <summary>Problems go to the journal.</summary>
    private static void Complain(Exception e) => global::BrareRio.Linux.Engine.Journal.Note("page", e);

    private void OnClosed(object sender, global::Microsoft.UI.Xaml.WindowEventArgs args) => Dispose();

    public void Dispose() {
        _closed = true;
        _bridge.WindowClosed();
        _service.StatusChanged -= OnStatusChanged;
        _service.Transfers.Changed -= OnTransfersChanged;
        if (_services is not null) {
            _services.Changed -= OnServicesChanged;
        }
        _transferTimer?.Stop();
        _api.Dispose();
    }
}
