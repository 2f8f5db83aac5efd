using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the UserMediaPermissionRequest class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class UserMediaPermissionRequestClass
{
    public Internal.UserMediaPermissionRequestClassOwnedHandle Handle { get; }

    public UserMediaPermissionRequestClass(Internal.UserMediaPermissionRequestClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public UserMediaPermissionRequestClass() : this(Internal.UserMediaPermissionRequestClassOwnedHandle.Create())
    {
    }

    public bool Equals(UserMediaPermissionRequestClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is UserMediaPermissionRequestClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
