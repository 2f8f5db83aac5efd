using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the UserMessage class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class UserMessageClass
{
    public Internal.UserMessageClassOwnedHandle Handle { get; }

    public UserMessageClass(Internal.UserMessageClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public UserMessageClass() : this(Internal.UserMessageClassOwnedHandle.Create())
    {
    }

    public bool Equals(UserMessageClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is UserMessageClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
