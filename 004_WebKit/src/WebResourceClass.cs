using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the WebResource class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class WebResourceClass
{
    public Internal.WebResourceClassOwnedHandle Handle { get; }

    public WebResourceClass(Internal.WebResourceClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public WebResourceClass() : this(Internal.WebResourceClassOwnedHandle.Create())
    {
    }

    public bool Equals(WebResourceClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is WebResourceClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
