using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the AuthenticationRequest class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class AuthenticationRequestClass
{
    public Internal.AuthenticationRequestClassOwnedHandle Handle { get; }

    public AuthenticationRequestClass(Internal.AuthenticationRequestClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public AuthenticationRequestClass() : this(Internal.AuthenticationRequestClassOwnedHandle.Create())
    {
    }

    public bool Equals(AuthenticationRequestClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is AuthenticationRequestClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
