using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the WebContext class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class WebContextClass
{
    public Internal.WebContextClassOwnedHandle Handle { get; }

    public WebContextClass(Internal.WebContextClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public WebContextClass() : this(Internal.WebContextClassOwnedHandle.Create())
    {
    }

    public bool Equals(WebContextClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is WebContextClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
