using System;

namespace WebKit;

/// <summary>
/// The widget that loads and shows web pages.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.Handle<WebKit.Internal.WebViewHandle>]
public class WebView : WebKit.WebViewBase, GObject.GTypeProvider, GObject.InstanceFactory
{
    protected internal WebView(WebKit.Internal.WebViewHandle handle) : base(handle)
    {
    }
    /// <summary>
    /// Creates a new #WebKitWebView with the default #WebKitWebContext.
    /// </summary>
    /// <returns>The newly created #WebKitWebView widget</returns>
    public static WebKit.WebView New()
    {
        var constructed = WebKit.Internal.WebView.New();
        return WebKit.WebView.CreateInstance(constructed);
    }
    /// <summary>
    /// A new widget comes with a floating reference. The toggle reference is added first, then the
    /// floating reference is sunk and dropped, so the cache's toggle reference keeps the view alive.
    /// </summary>
    private static WebKit.WebView CreateInstance(System.IntPtr ptr)
    {
        var handle = new WebKit.Internal.WebViewHandle(ptr);
        WebKit.WebView instance = new WebKit.WebView(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        GObject.Internal.Object.RefSink(ptr);
        GObject.Internal.Object.Unref(ptr);
        return instance;
    }
    public static new GObject.Type GetGType()
    {
        return (GObject.Type) WebKit.Internal.WebView.GetGType();
    }
    /// <summary>
    /// Adds a toggle reference and drops none.
    /// </summary>
    static object GObject.InstanceFactory.Create(System.IntPtr ptr, bool ownsHandle)
    {
        var handle = new WebKit.Internal.WebViewHandle(ptr);
        WebKit.WebView instance = new WebKit.WebView(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        return instance;
    }
    /// <summary>
    /// Asynchronously evaluate @script in the script world of the main frame. The task gives the
    /// script's value, or fails with a GLib.GException when the script throws or the page goes away.
    /// </summary>
    /// <param name="script">the script to evaluate</param>
    public System.Threading.Tasks.Task<JavaScriptCore.Value> EvaluateJavascriptAsync(string script)
    {
        var tcs = new System.Threading.Tasks.TaskCompletionSource<JavaScriptCore.Value>();
        // The handler roots itself until the single callback has run.
        var callbackHandler = new Gio.Internal.AsyncReadyCallbackAsyncHandler((sourceObject, res, data) =>
        {
            var result = WebKit.Internal.WebView.EvaluateJavascriptFinish(this.Handle.DangerousGetHandle(), res.Handle.DangerousGetHandle(), out var error);
            if (!error.IsInvalid)
                tcs.SetException(new GLib.GException(error));
            else
                tcs.SetResult((JavaScriptCore.Value) GObject.Internal.InstanceWrapper.WrapHandle<JavaScriptCore.Value>(result, true));
        });
        using var script_Native = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(script);
        using var worldName_Native = GLib.Internal.NullableUtf8StringOwnedHandle.Create(null);
        using var sourceUri_Native = GLib.Internal.NullableUtf8StringOwnedHandle.Create(null);
        WebKit.Internal.WebView.EvaluateJavascript(this.Handle.DangerousGetHandle(), script_Native, -1, worldName_Native, sourceUri_Native, IntPtr.Zero, callbackHandler.NativeCallback, IntPtr.Zero);
        return tcs.Task;
    }
    /// <summary>
    /// Gets the #WebKitSettings currently applied to @web_view. It hides the widget's GTK settings,
    /// which a view reaches through Gtk.Settings instead.
    /// </summary>
    /// <returns>the #WebKitSettings attached to @web_view</returns>
    public new WebKit.Settings GetSettings()
    {
        var __result = WebKit.Internal.WebView.GetSettings(this.Handle.DangerousGetHandle());
        return (WebKit.Settings) GObject.Internal.InstanceWrapper.WrapHandle<WebKit.Settings>(__result, false);
    }
    /// <summary>
    /// Gets the user content manager associated to @web_view.
    /// </summary>
    /// <returns>the #WebKitUserContentManager associated with the view</returns>
    public WebKit.UserContentManager GetUserContentManager()
    {
        var __result = WebKit.Internal.WebView.GetUserContentManager(this.Handle.DangerousGetHandle());
        return (WebKit.UserContentManager) GObject.Internal.InstanceWrapper.WrapHandle<WebKit.UserContentManager>(__result, false);
    }
    /// <summary>
    /// Requests loading of the specified URI string.
    /// </summary>
    /// <param name="uri">an URI string</param>
    public void LoadUri(string uri)
    {
        using var uri_Native = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(uri);
        WebKit.Internal.WebView.LoadUri(this.Handle.DangerousGetHandle(), uri_Native);
    }
    /// <summary>
    /// Emitted when the page asks a decision: following a link, opening a window, or showing a
    /// response. A handler that returns true has decided; false gives the default handling.
    /// </summary>
    public event GObject.ReturningSignalHandler<WebKit.WebView, WebKit.WebView.DecidePolicySignalArgs, bool> OnDecidePolicy
    {
        add => DecidePolicySignal.Connect(this, value);
        remove => DecidePolicySignal.Disconnect(this, value);
    }
    public static readonly GObject.ReturningSignal<WebKit.WebView, WebKit.WebView.DecidePolicySignalArgs, bool> DecidePolicySignal = new GObject.ReturningSignal<WebKit.WebView, WebKit.WebView.DecidePolicySignalArgs, bool>(unmanagedName: "decide-policy", managedName: "DecidePolicy");
    public partial class DecidePolicySignalArgs : GObject.SignalArgs
    {
        /// <summary>
        /// Wrapped as its registered class, so a navigation comes as a NavigationPolicyDecision.
        /// </summary>
        public WebKit.PolicyDecision Decision => (WebKit.PolicyDecision) Args[1].GetObject()!;
        public WebKit.PolicyDecisionType DecisionType => Args[2].GetEnum<WebKit.PolicyDecisionType>();
    }
    /// <summary>
    /// Emitted when the load reaches each next stage.
    /// </summary>
    public event GObject.SignalHandler<WebKit.WebView, WebKit.WebView.LoadChangedSignalArgs> OnLoadChanged
    {
        add => LoadChangedSignal.Connect(this, value);
        remove => LoadChangedSignal.Disconnect(this, value);
    }
    public static readonly GObject.Signal<WebKit.WebView, WebKit.WebView.LoadChangedSignalArgs> LoadChangedSignal = new GObject.Signal<WebKit.WebView, WebKit.WebView.LoadChangedSignalArgs>(unmanagedName: "load-changed", managedName: "LoadChanged");
    public partial class LoadChangedSignalArgs : GObject.SignalArgs
    {
        public WebKit.LoadEvent LoadEvent => Args[1].GetEnum<WebKit.LoadEvent>();
    }
    /// <summary>
    /// Emitted before a context menu shows. A handler that returns true stops the menu.
    /// </summary>
    public event GObject.ReturningSignalHandler<WebKit.WebView, WebKit.WebView.ContextMenuSignalArgs, bool> OnContextMenu
    {
        add => ContextMenuSignal.Connect(this, value);
        remove => ContextMenuSignal.Disconnect(this, value);
    }
    public static readonly GObject.ReturningSignal<WebKit.WebView, WebKit.WebView.ContextMenuSignalArgs, bool> ContextMenuSignal = new GObject.ReturningSignal<WebKit.WebView, WebKit.WebView.ContextMenuSignalArgs, bool>(unmanagedName: "context-menu", managedName: "ContextMenu");
    public partial class ContextMenuSignalArgs : GObject.SignalArgs
    {
    }
    /// <summary>
    /// Emitted when the web process of the view ends before its time.
    /// </summary>
    public event GObject.SignalHandler<WebKit.WebView, WebKit.WebView.WebProcessTerminatedSignalArgs> OnWebProcessTerminated
    {
        add => WebProcessTerminatedSignal.Connect(this, value);
        remove => WebProcessTerminatedSignal.Disconnect(this, value);
    }
    public static readonly GObject.Signal<WebKit.WebView, WebKit.WebView.WebProcessTerminatedSignalArgs> WebProcessTerminatedSignal = new GObject.Signal<WebKit.WebView, WebKit.WebView.WebProcessTerminatedSignalArgs>(unmanagedName: "web-process-terminated", managedName: "WebProcessTerminated");
    public partial class WebProcessTerminatedSignalArgs : GObject.SignalArgs
    {
        public WebKit.WebProcessTerminationReason Reason => Args[1].GetEnum<WebKit.WebProcessTerminationReason>();
    }
}
