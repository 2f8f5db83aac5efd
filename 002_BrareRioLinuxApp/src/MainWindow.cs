/*
 * Shows the program's local web page in a WebKit view inside a GTK window and wires it to the sync
 * engine through WebBridge. The injected polyfill maps chrome.webview onto a script message
 * handler. OnMessage checks where a message comes from, the bridge answers, and Post sends the
 * reply back by evaluating a call to window.__miritiaDeliver. Engine and watcher events arrive on
 * other threads, and Ui moves them to the GTK main loop before anything is posted. Transfer
 * changes are merged by a dirty flag and a repeating timer. On the close request, Dispose
 * unsubscribes, removes the timer and raises Closed, and _closed then blocks any further posting
 * or reloading.
 */
using System.Runtime.InteropServices;
using BrareRio.Linux.Engine;

namespace BrareRio.Linux.App;

/// <summary>Fenêtre qui montre la page du programme.</summary>
internal sealed class MainWindow
{
    /// <summary>
    /// Sizes are in pixels; the smallest pair is set as the size request, so the window can't
    /// shrink below it.
    /// </summary>
    private const int Width = 1100, Height = 760, SmallestWidth = 900, SmallestHeight = 620;
    /// <summary>Regroupe les rafales du moteur.</summary>
    private const uint TransferBeat = 500;
    /// <summary>
    /// Must match the name the polyfill looks up in window.webkit.messageHandlers.
    /// </summary>
    private const string MessageHandler = "miritia";

    /// <summary>Remplace chrome.webview dans la page sans toucher à ses fichiers.</summary>
    private const string Polyfill = """
        (() => {
          'use strict';
          const handler = window.webkit && window.webkit.messageHandlers && window.webkit.messageHandlers.miritia;
          if (!handler) return;
          const listeners = new Set();
          const webview = Object.freeze({
            postMessage(message) { handler.postMessage(JSON.stringify(message)); },
            addEventListener(type, listener) { if (type === 'message' && typeof listener === 'function') listeners.add(listener); },
            removeEventListener(type, listener) { if (type === 'message') listeners.delete(listener); },
          });
          Object.defineProperty(window, 'chrome', { value: Object.freeze({ webview }), writable: false, configurable: false });
          Object.defineProperty(window, '__miritiaDeliver', {
            value: (data) => { for (const listener of listeners) listener({ data }); },
            writable: false, configurable: false,
          });
        })();
        """;

    private readonly SyncService _service;
    private readonly ServiceStatusWatcher? _services;
    private readonly WebBridge _bridge;
    private readonly Gtk.ApplicationWindow _window;
    private readonly WebKit.WebView _view;
    /// <summary>
    /// The last accepted view, used for the first load and for the reload after the web process
    /// dies.
    /// </summary>
    private string? _shown;
    /// <summary>
    /// GLib source id of the transfer timer; 0 means no timer is running.
    /// </summary>
    private uint _transferTimer;
    /// <summary>
    /// Set to 1 from engine threads with Interlocked and cleared on the UI thread before each
    /// flush.
    /// </summary>
    private int _transfersDirty;
    private bool _requested;
    /// <summary>
    /// Becomes true once a load finishes and is reset when the web process dies; posts are skipped
    /// while it is false.
    /// </summary>
    private bool _loaded;
    private bool _closed;

    /// <summary>Levé quand la fenêtre se ferme.</summary>
    public event EventHandler? Closed;

    public MainWindow(Gtk.Application app, SyncService service, ServiceStatusWatcher? services, PageScheme page, IUpdates updates, Func<IReadOnlyDictionary<string, string>> hostFacts)
    {
        _service = service;
        _services = services;
        _window = Gtk.ApplicationWindow.New(app);
        _window.SetTitle("Miritia Drive");
        _window.SetIconName(Shell.AppId);
        _window.SetDefaultSize(Width, Height);
        _window.SetSizeRequest(SmallestWidth, SmallestHeight);
        Gtk.Settings? settings = Gtk.Settings.GetDefault();
        if (settings is not null) GtkNative.PreferDark(settings);
        // The picker closures capture _window, which is already assigned here.
        _bridge = new WebBridge(service, GtkDesktop.Instance, () => Pickers.FolderAsync(_window, Text.ChooseFolder(service.Locale)), null)
        {
            PickSaveFile = suggested => Pickers.SaveAsync(_window, suggested, Text.SaveArchive(service.Locale)),
            WebViewVersion = () => HostFacts.WebKitVersion,
            HostFacts = hostFacts,
            StatusWatcher = services,
            Updates = updates,
            FixedLocation = LinuxFacts.Packaging() == "flathub",
            KnownFoldersOnly = LinuxFacts.Packaging() == "flathub",
        };
        page.Attach();
        _view = WebKit.WebView.New();
        Prepare(_view);
        _window.SetChild(_view);
        // Détache la fenêtre du moteur à sa fermeture.
        _window.OnCloseRequest += (_, _) => { Dispose(); return false; };
        // Les événements reviennent du thread du moteur.
        _service.StatusChanged += OnStatusChanged;
        _service.Transfers.Changed += OnTransfersChanged;
        if (_services is not null) _services.Changed += OnServicesChanged;
    }

    /// <summary>Montre la fenêtre, sur la vue demandée si elle est connue.</summary>
    public void Show(string? view)
    {
        // Unknown view names are ignored and the previous _shown is kept.
        if (view is not null && WebBridge.Views.Contains(view)) _shown = view;
        // Only the first Show loads the page; later calls navigate only when a view is given.
        if (!_requested)
        {
            _requested = true;
            _view.LoadUri(Address(_shown));
        }
        else if (view is not null) Navigate(view);
        _window.Present();
    }

    /// <summary>Ferme la fenêtre si elle est encore ouverte.</summary>
    public void Close()
    {
        if (!_closed) _window.Close();
    }

    /// <summary>Bloque tout ce que la page peut vouloir d'elle-même.</summary>
    private void Prepare(WebKit.WebView view)
    {
        WebKit.Settings settings = view.GetSettings();
        settings.EnableDeveloperExtras = Shell.Development;
        settings.EnableWriteConsoleMessagesToStdout = Shell.Development;
        settings.JavascriptCanOpenWindowsAutomatically = false;
        settings.JavascriptCanAccessClipboard = false;
        settings.EnableFullscreen = false;
        settings.EnableMediaStream = false;
        settings.EnablePageCache = false;
        WebKit.UserContentManager content = view.GetUserContentManager();
        content.AddScript(WebKit.UserScript.New(Polyfill, WebKit.UserContentInjectedFrames.TopFrame, WebKit.UserScriptInjectionTime.Start, ["miritia://app/*"], null));
        content.RegisterScriptMessageHandler(MessageHandler, null);
        // The polyfill stringifies each message, so the value arrives as JSON text for the bridge.
        content.OnScriptMessageReceived += (_, args) => OnMessage(args.Value.ToString());
        view.OnDecidePolicy += (_, args) => Decide(args.Decision, args.DecisionType);
        view.OnLoadChanged += (_, args) => { if (args.LoadEvent == WebKit.LoadEvent.Finished) _loaded = true; };
        // Pas de menu contextuel hors développement.
        view.OnContextMenu += (_, _) => !Shell.Development;
        // After a crash, posts wait for the next finished load, and the page is reloaded at the
        // last view unless the window has closed.
        view.OnWebProcessTerminated += (_, args) =>
        {
            Journal.Note("page", FormattableString.Invariant($"processus terminé {args.Reason}"));
            DebugTrace.Note("page", FormattableString.Invariant($"processus terminé {args.Reason}"));
            _loaded = false;
            if (!_closed) view.LoadUri(Address(_shown));
        };
    }

    private static string Address(string? view) => view is null or "activity" ? "miritia://app/index.html" : $"miritia://app/index.html#/{view}";

    /// <summary>Avant le chargement de la page, charge l'adresse de la vue ; ensuite l'annonce à la page.</summary>
    private void Navigate(string view)
    {
        // Until the first load finishes, the view travels in the address; after that it is sent as
        // a message, and nothing is sent when WebBridge.Navigate returns null.
        if (!_loaded)
        {
            _view.LoadUri(Address(view));
            return;
        }
        if (WebBridge.Navigate(view) is { } message) Post(message);
    }

    /// <summary>Gère les liens et les demandes qui ne viennent pas de la page.</summary>
    private static bool Decide(WebKit.PolicyDecision decision, WebKit.PolicyDecisionType type)
    {
        // Other decision types return false and keep WebKit's default handling.
        if (type is not (WebKit.PolicyDecisionType.NewWindowAction or WebKit.PolicyDecisionType.NavigationAction) || decision is not WebKit.NavigationPolicyDecision navigation) return false;
        string? address = navigation.GetNavigationAction().GetRequest().GetUri();
        // Le site local reste dans la fenêtre ; tout autre lien web part au navigateur du système.
        if (type == WebKit.PolicyDecisionType.NavigationAction && PageScheme.IsOurs(address)) return false;
        // New-window requests land here even for local pages; they are ignored, and only http or
        // https addresses are handed to the browser.
        decision.Ignore();
        if (Uri.TryCreate(address, UriKind.Absolute, out Uri? uri) && uri.Scheme is "https" or "http") GtkDesktop.Instance.Browse(uri);
        return true;
    }

    /// <summary>Répond aux messages venus de la page du programme.</summary>
    private void OnMessage(string? json)
    {
        // Messages are dropped after closing or when the view's current address doesn't pass
        // ComesFromOurPage for the local origin.
        if (_closed || json is null || !WebBridge.ComesFromOurPage(WebKitNative.Uri(_view), "miritia://app")) return;
        // Not awaited; AnswerAsync logs its own failures.
        _ = AnswerAsync(json);
    }

    private async Task AnswerAsync(string json)
    {
        try
        {
            // Resumes on the captured context so that Post touches the view from there.
            string? reply = await _bridge.HandleAsync(json).ConfigureAwait(true);
            if (reply is not null) Post(reply);
        }
        catch (Exception caught) when (caught is not OutOfMemoryException) { Journal.Note("page", caught); }
    }

    private void Post(string json)
    {
        if (_closed) return;
        // Serializing the JSON text as a string yields a quoted, escaped literal; for example,
        // {"a":1} becomes "{\"a\":1}", which JSON.parse in the page turns back into the object.
        string literal = System.Text.Json.JsonSerializer.Serialize(json, PageJson.Default.String);
        // The existence check keeps the script harmless on a page where the polyfill didn't run.
        _ = Deliver("window.__miritiaDeliver && window.__miritiaDeliver(JSON.parse(" + literal + "))");
    }

    private async Task Deliver(string script)
    {
        try { await _view.EvaluateJavascriptAsync(script).ConfigureAwait(true); }
        // Les pages en cours de déchargement échouent et ne doivent pas s'afficher.
        catch (GLib.GException) { }
    }

    private void OnStatusChanged(object? sender, SyncStatus status) => Announce();

    private void OnServicesChanged(object? sender, EventArgs e) => Announce();

    /// <summary>
    /// The full state is built on the UI thread and is posted only while the page is loaded and the
    /// window is open.
    /// </summary>
    private void Announce() => Ui(() => { if (!_closed && _loaded) Post(_bridge.Announce()); });

    /// <summary>Laisse une rafale nourrir une même annonce.</summary>
    private void OnTransfersChanged(object? sender, EventArgs e)
    {
        // Only the 0-to-1 change schedules work, so a burst of engine events queues a single idle
        // callback.
        if (Interlocked.Exchange(ref _transfersDirty, 1) == 0) Ui(KickTransfers);
    }

    /// <summary>Annonce tout de suite, puis à chaque battement tant que des changements arrivent.</summary>
    private void KickTransfers()
    {
        // A running timer will see the dirty flag on its next beat, so nothing more is needed
        // here.
        if (_closed || _transferTimer != 0) return;
        FlushTransfers();
        // For events at 0, 100 and 700 ms, flushes happen at 0, 500 and 1000 ms, and the timer
        // stops at 1500 ms when no change has arrived.
        _transferTimer = GLib.Functions.TimeoutAdd(0, TransferBeat, () =>
        {
            if (!_closed && Volatile.Read(ref _transfersDirty) == 1)
            {
                FlushTransfers();
                return true;
            }
            _transferTimer = 0;
            return false;
        });
    }

    private void FlushTransfers()
    {
        // The flag is cleared before the announcement is built, so a change made during the build
        // sets it again and is caught on the next beat.
        Interlocked.Exchange(ref _transfersDirty, 0);
        if (!_closed && _loaded) Post(_bridge.AnnounceTransfers());
    }

    /// <summary>Renvoie l'action au thread de l'interface.</summary>
    private static void Ui(Action action) => GLib.Functions.IdleAdd(200, () => { action(); return false; });

    /// <summary>Détache les écouteurs du moteur et annonce la fermeture.</summary>
    private void Dispose()
    {
        // Repeated calls do nothing, so the close request and later paths can't unsubscribe twice
        // or raise Closed twice.
        if (_closed) return;
        _closed = true;
        _service.StatusChanged -= OnStatusChanged;
        _service.Transfers.Changed -= OnTransfersChanged;
        if (_services is not null) _services.Changed -= OnServicesChanged;
        if (_transferTimer != 0)
        {
            // Removing the source stops a pending beat from posting after close.
            GLib.Functions.SourceRemove(_transferTimer);
            _transferTimer = 0;
        }
        Closed?.Invoke(this, EventArgs.Empty);
    }
}

/// <summary>Sérialise les messages envoyés à la page.</summary>
[System.Text.Json.Serialization.JsonSerializable(typeof(string))]
internal sealed partial class PageJson : System.Text.Json.Serialization.JsonSerializerContext;
