/*
 * Holds one owned handle, fixed at construction, and compares instances through it. Equality and
 * hash code both defer to the handle, so instances over equal handles act as one key in hash-based
 * collections.
 */
using System;

namespace WebKit;

/// <summary>
/// These attributes make the .NET platform analyzer flag calls made on macOS or Windows.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class URIRequestClass
{
    public WebKit.Internal.URIRequestClassOwnedHandle Handle { get; }
    public URIRequestClass(WebKit.Internal.URIRequestClassOwnedHandle handle)
    {
        this.Handle = handle;
    }
    public URIRequestClass() : this(WebKit.Internal.URIRequestClassOwnedHandle.Create())
    {
    }
    public bool Equals(URIRequestClass other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return Handle.Equals(other.Handle);
    }
    public override bool Equals(object obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        return obj is URIRequestClass other && Equals(other);
    }
    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }
}
