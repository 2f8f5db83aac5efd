using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the WebView class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class WebViewClass
{
    public Internal.WebViewClassOwnedHandle Handle { get; }

    public WebViewClass(Internal.WebViewClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public WebViewClass() : this(Internal.WebViewClassOwnedHandle.Create())
    {
    }

    public bool Equals(WebViewClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is WebViewClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
