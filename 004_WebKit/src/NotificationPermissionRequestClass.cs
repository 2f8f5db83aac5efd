using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the NotificationPermissionRequest class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class NotificationPermissionRequestClass
{
    public Internal.NotificationPermissionRequestClassOwnedHandle Handle { get; }

    public NotificationPermissionRequestClass(Internal.NotificationPermissionRequestClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public NotificationPermissionRequestClass() : this(Internal.NotificationPermissionRequestClassOwnedHandle.Create())
    {
    }

    public bool Equals(NotificationPermissionRequestClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is NotificationPermissionRequestClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
