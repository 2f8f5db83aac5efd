using System;

namespace WebKit;

/// <summary>
/// Reference-counted boxed record. Ref yields another wrapper with its own handle, Unref drops one
/// native reference, and Dispose releases the handle this wrapper holds.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class UserContentFilter : GLib.BoxedRecord, GObject.GTypeProvider, GObject.InstanceFactory, global::System.IEquatable<UserContentFilter>, global::System.IDisposable
{
    public WebKit.Internal.UserContentFilterOwnedHandle Handle { get; }
    public UserContentFilter(WebKit.Internal.UserContentFilterOwnedHandle handle)
    {
        this.Handle = handle;
        // Runs for every wrapper built, including the one Ref returns.
        this.Handle.SetMemoryPressure();
    }
    static object GObject.InstanceFactory.Create(nint handle, bool ownsHandle)
    {
        // Both branches produce an owned handle type, so the wrapper has the same shape whichever
        // way the pointer arrived.
        return new WebKit.UserContentFilter(ownsHandle ? new WebKit.Internal.UserContentFilterOwnedHandle(handle) : WebKit.Internal.UserContentFilterOwnedHandle.FromUnowned(handle));
    }
    /// <summary>
    /// Gets the #GType of #WebKitUserContentFilter.
    /// </summary>
    public static GObject.Type GetGType()
    {
        return (GObject.Type) WebKit.Internal.UserContentFilter.GetGType();
    }
    /// <summary>
    /// Gets the unique identifier of #WebKitUserContentFilter set at creation time.
    /// </summary>
    /// <returns>the unique identifier of @filter.</returns>
    [global::GLib.Version("2.24")]
    public string GetIdentifier()
    {
        var __result = WebKit.Internal.UserContentFilter.GetIdentifier(this.Handle);
        return ((GLib.Internal.NonNullableUtf8StringHandle) __result).ConvertToString();
    }
    /// <summary>
    /// Atomically increments the reference count of @filter by one.
    /// </summary>
    /// <returns>
    ///  @filter with
    /// the reference count increased by one
    /// </returns>
    [global::GLib.Version("2.24")]
    public WebKit.UserContentFilter Ref()
    {
        var __result = WebKit.Internal.UserContentFilter.Ref(this.Handle);
        // The returned wrapper has its own handle, so disposing it leaves this wrapper's Handle
        // untouched.
        return new WebKit.UserContentFilter(__result);
    }
    /// <summary>
    /// Atomically decrements the reference count of @filter by one.
    /// If the reference count drops to 0, @filter is freed.
    /// </summary>
    [global::GLib.Version("2.24")]
    public void Unref()
    {
        // Drops a native reference without disposing Handle.
        WebKit.Internal.UserContentFilter.Unref(this.Handle);
    }
    nint GLib.BoxedRecord.GetHandle()
    {
        return Handle.DangerousGetHandle();
    }
    /// <summary>
    /// Compares handles, not native contents, so two filters with equal identifiers but different
    /// handles are not equal.
    /// </summary>
    public bool Equals(UserContentFilter other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return Handle.Equals(other.Handle);
    }
    public override bool Equals(object obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        return obj is UserContentFilter other && Equals(other);
    }
    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }
    public void Dispose()
    {
        Handle.Dispose();
    }
}
