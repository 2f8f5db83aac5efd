using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the WebsiteDataManager class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class WebsiteDataManagerClass
{
    public Internal.WebsiteDataManagerClassOwnedHandle Handle { get; }

    public WebsiteDataManagerClass(Internal.WebsiteDataManagerClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public WebsiteDataManagerClass() : this(Internal.WebsiteDataManagerClassOwnedHandle.Create())
    {
    }

    public bool Equals(WebsiteDataManagerClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is WebsiteDataManagerClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
