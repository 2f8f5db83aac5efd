/*
 * Wraps a native security origin record in an owned handle. Equality, hashing and disposal all
 * delegate to that handle.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class SecurityOrigin : GLib.BoxedRecord, GObject.GTypeProvider, GObject.InstanceFactory, IEquatable<SecurityOrigin>, IDisposable
{
    public Internal.SecurityOriginOwnedHandle Handle { get; }

    public SecurityOrigin(Internal.SecurityOriginOwnedHandle handle)
    {
        Handle = handle;
        Handle.SetMemoryPressure();
    }

    /// <summary>
    /// An owned pointer is wrapped directly. A borrowed one goes through FromUnowned, so the
    /// wrapper ends up with a handle of its own.
    /// </summary>
    static object GObject.InstanceFactory.Create(IntPtr handle, bool ownsHandle)
        => new SecurityOrigin(ownsHandle ? new Internal.SecurityOriginOwnedHandle(handle) : Internal.SecurityOriginOwnedHandle.FromUnowned(handle));

    public static GObject.Type GetGType() => Internal.SecurityOrigin.GetGType();

    IntPtr GLib.BoxedRecord.GetHandle() => Handle.DangerousGetHandle();

    /// <summary>
    /// Null compares unequal. Two distinct wrappers compare equal when their handles are equal.
    /// </summary>
    public bool Equals(SecurityOrigin? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is SecurityOrigin other && Equals(other);

    /// <summary>
    /// Hashes the handle, so wrappers that are equal also hash alike and set or dictionary lookups
    /// agree with Equals.
    /// </summary>
    public override int GetHashCode() => Handle.GetHashCode();

    /// <summary>
    /// Handle is the only field, so disposing it is all the cleanup the wrapper does.
    /// </summary>
    public void Dispose() => Handle.Dispose();
}
