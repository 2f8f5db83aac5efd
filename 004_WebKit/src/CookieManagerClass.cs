using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the CookieManager class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class CookieManagerClass
{
    public Internal.CookieManagerClassOwnedHandle Handle { get; }

    public CookieManagerClass(Internal.CookieManagerClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public CookieManagerClass() : this(Internal.CookieManagerClassOwnedHandle.Create())
    {
    }

    public bool Equals(CookieManagerClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is CookieManagerClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
