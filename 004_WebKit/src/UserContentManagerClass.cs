using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the UserContentManager class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class UserContentManagerClass
{
    public Internal.UserContentManagerClassOwnedHandle Handle { get; }

    public UserContentManagerClass(Internal.UserContentManagerClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public UserContentManagerClass() : this(Internal.UserContentManagerClassOwnedHandle.Create())
    {
    }

    public bool Equals(UserContentManagerClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is UserContentManagerClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
