using System;

namespace WebKit;

/// <summary>
/// Manages the user scripts of the views that share it, and the handlers through which their
/// pages post messages back.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.Handle<WebKit.Internal.UserContentManagerHandle>]
public sealed class UserContentManager : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    protected internal UserContentManager(WebKit.Internal.UserContentManagerHandle handle) : base(handle)
    {
    }
    public static new GObject.Type GetGType()
    {
        return (GObject.Type) WebKit.Internal.UserContentManager.GetGType();
    }
    /// <summary>
    /// Adds a toggle reference and drops none: the manager belongs to its view.
    /// </summary>
    static object GObject.InstanceFactory.Create(System.IntPtr ptr, bool ownsHandle)
    {
        var handle = new WebKit.Internal.UserContentManagerHandle(ptr);
        WebKit.UserContentManager instance = new WebKit.UserContentManager(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        return instance;
    }
    /// <summary>
    /// Adds a #WebKitUserScript to the given #WebKitUserContentManager. It takes effect from the
    /// next page loaded.
    /// </summary>
    /// <param name="script">A #WebKitUserScript</param>
    public void AddScript(WebKit.UserScript script)
    {
        WebKit.Internal.UserContentManager.AddScript(this.Handle.DangerousGetHandle(), script.Handle);
    }
    /// <summary>
    /// Registers a new user script message handler in script world. The page then posts with
    /// window.webkit.messageHandlers.&lt;name&gt;.postMessage(), and each message arrives through
    /// the script-message-received signal.
    /// </summary>
    /// <param name="name">Name of the script message channel</param>
    /// <param name="worldName">the name of a #WebKitScriptWorld, or %NULL for the default world</param>
    /// <returns>%TRUE if message handler was registered successfully, or %FALSE otherwise.</returns>
    public bool RegisterScriptMessageHandler(string name, string? worldName)
    {
        using var name_Native = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(name);
        using var worldName_Native = GLib.Internal.NullableUtf8StringOwnedHandle.Create(worldName);
        return WebKit.Internal.UserContentManager.RegisterScriptMessageHandler(this.Handle.DangerousGetHandle(), name_Native, worldName_Native);
    }
    /// <summary>
    /// Emitted for every message a page posts to a registered handler.
    /// </summary>
    public event GObject.SignalHandler<WebKit.UserContentManager, WebKit.UserContentManager.ScriptMessageReceivedSignalArgs> OnScriptMessageReceived
    {
        add => ScriptMessageReceivedSignal.Connect(this, value);
        remove => ScriptMessageReceivedSignal.Disconnect(this, value);
    }
    public static readonly GObject.Signal<WebKit.UserContentManager, WebKit.UserContentManager.ScriptMessageReceivedSignalArgs> ScriptMessageReceivedSignal = new GObject.Signal<WebKit.UserContentManager, WebKit.UserContentManager.ScriptMessageReceivedSignalArgs>(unmanagedName: "script-message-received", managedName: "ScriptMessageReceived");
    public partial class ScriptMessageReceivedSignalArgs : GObject.SignalArgs
    {
        /// <summary>
        /// The message the page posted.
        /// </summary>
        public JavaScriptCore.Value Value => (JavaScriptCore.Value) Args[1].GetObject()!;
    }
}
