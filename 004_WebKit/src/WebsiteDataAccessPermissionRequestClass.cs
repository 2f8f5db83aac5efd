using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the WebsiteDataAccessPermissionRequest class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class WebsiteDataAccessPermissionRequestClass
{
    public Internal.WebsiteDataAccessPermissionRequestClassOwnedHandle Handle { get; }

    public WebsiteDataAccessPermissionRequestClass(Internal.WebsiteDataAccessPermissionRequestClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public WebsiteDataAccessPermissionRequestClass() : this(Internal.WebsiteDataAccessPermissionRequestClassOwnedHandle.Create())
    {
    }

    public bool Equals(WebsiteDataAccessPermissionRequestClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is WebsiteDataAccessPermissionRequestClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
