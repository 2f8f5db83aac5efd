using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the WebViewBase class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class WebViewBaseClass
{
    public Internal.WebViewBaseClassOwnedHandle Handle { get; }

    public WebViewBaseClass(Internal.WebViewBaseClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public WebViewBaseClass() : this(Internal.WebViewBaseClassOwnedHandle.Create())
    {
    }

    public bool Equals(WebViewBaseClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is WebViewBaseClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
