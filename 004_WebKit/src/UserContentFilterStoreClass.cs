using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the UserContentFilterStore class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class UserContentFilterStoreClass
{
    public Internal.UserContentFilterStoreClassOwnedHandle Handle { get; }

    public UserContentFilterStoreClass(Internal.UserContentFilterStoreClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public UserContentFilterStoreClass() : this(Internal.UserContentFilterStoreClassOwnedHandle.Create())
    {
    }

    public bool Equals(UserContentFilterStoreClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is UserContentFilterStoreClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
