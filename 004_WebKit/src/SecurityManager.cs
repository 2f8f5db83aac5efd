using System;

namespace WebKit;

/// <summary>
/// Controls the security settings of a web context, such as the schemes treated as secure.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.Handle<WebKit.Internal.SecurityManagerHandle>]
public sealed class SecurityManager : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    protected internal SecurityManager(WebKit.Internal.SecurityManagerHandle handle) : base(handle)
    {
    }
    public static new GObject.Type GetGType()
    {
        return (GObject.Type) WebKit.Internal.SecurityManager.GetGType();
    }
    /// <summary>
    /// Adds a toggle reference and drops none: the manager belongs to its context.
    /// </summary>
    static object GObject.InstanceFactory.Create(System.IntPtr ptr, bool ownsHandle)
    {
        var handle = new WebKit.Internal.SecurityManagerHandle(ptr);
        WebKit.SecurityManager instance = new WebKit.SecurityManager(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        return instance;
    }
    /// <summary>
    /// Register @scheme as a CORS (Cross-origin resource sharing) enabled scheme.
    /// </summary>
    /// <param name="scheme">a URI scheme</param>
    public void RegisterUriSchemeAsCorsEnabled(string scheme)
    {
        using var scheme_Native = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(scheme);
        WebKit.Internal.SecurityManager.RegisterUriSchemeAsCorsEnabled(this.Handle.DangerousGetHandle(), scheme_Native);
    }
    /// <summary>
    /// Register @scheme as a secure scheme: its pages may use what only secure origins may.
    /// </summary>
    /// <param name="scheme">a URI scheme</param>
    public void RegisterUriSchemeAsSecure(string scheme)
    {
        using var scheme_Native = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(scheme);
        WebKit.Internal.SecurityManager.RegisterUriSchemeAsSecure(this.Handle.DangerousGetHandle(), scheme_Native);
    }
}
