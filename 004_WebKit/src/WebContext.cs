using System;

namespace WebKit;

/// <summary>
/// Manages the aspects common to all the web views that share it: custom schemes, security
/// settings and the web processes.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.Handle<WebKit.Internal.WebContextHandle>]
public sealed class WebContext : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    protected internal WebContext(WebKit.Internal.WebContextHandle handle) : base(handle)
    {
    }
    public static new GObject.Type GetGType()
    {
        return (GObject.Type) WebKit.Internal.WebContext.GetGType();
    }
    /// <summary>
    /// Adds a toggle reference and drops none.
    /// </summary>
    static object GObject.InstanceFactory.Create(System.IntPtr ptr, bool ownsHandle)
    {
        var handle = new WebKit.Internal.WebContextHandle(ptr);
        WebKit.WebContext instance = new WebKit.WebContext(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        return instance;
    }
    /// <summary>
    /// Gets the default web context, which every view made without a context of its own uses.
    /// </summary>
    /// <returns>a #WebKitWebContext</returns>
    public static WebKit.WebContext GetDefault()
    {
        var __result = WebKit.Internal.WebContext.GetDefault();
        return (WebKit.WebContext) GObject.Internal.InstanceWrapper.WrapHandle<WebKit.WebContext>(__result, false);
    }
    /// <summary>
    /// Get the #WebKitSecurityManager of @context.
    /// </summary>
    /// <returns>the #WebKitSecurityManager of @context.</returns>
    public WebKit.SecurityManager GetSecurityManager()
    {
        var __result = WebKit.Internal.WebContext.GetSecurityManager(this.Handle.DangerousGetHandle());
        return (WebKit.SecurityManager) GObject.Internal.InstanceWrapper.WrapHandle<WebKit.SecurityManager>(__result, false);
    }
    /// <summary>
    /// Register @scheme in @context, so that when an URI request with @scheme is made in the
    /// #WebKitWebContext, the callback is called with a #WebKitURISchemeRequest.
    /// </summary>
    /// <param name="scheme">the network scheme to register</param>
    /// <param name="callback">a #WebKitURISchemeRequestCallback</param>
    public void RegisterUriScheme(string scheme, WebKit.URISchemeRequestCallback callback)
    {
        // The handler roots itself until the context calls its destroy notify.
        var callbackHandler = new WebKit.Internal.URISchemeRequestCallbackNotifiedHandler(callback);
        using var scheme_Native = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(scheme);
        WebKit.Internal.WebContext.RegisterUriScheme(this.Handle.DangerousGetHandle(), scheme_Native, callbackHandler.NativeCallback, IntPtr.Zero, callbackHandler.DestroyNotify);
    }
}
