/*
 * Keeps one owned handle for its lifetime and routes both Equals overloads and GetHashCode through
 * it. The object overload filters by type first, and the typed overload checks null and reference
 * identity before comparing handles.
 */
using System;

namespace WebKit;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class URISchemeResponseClass
{
    public WebKit.Internal.URISchemeResponseClassOwnedHandle Handle { get; }
    public URISchemeResponseClass(WebKit.Internal.URISchemeResponseClassOwnedHandle handle)
    {
        this.Handle = handle;
    }
    public URISchemeResponseClass() : this(WebKit.Internal.URISchemeResponseClassOwnedHandle.Create())
    {
    }
    public bool Equals(URISchemeResponseClass other)
    {
        if (other == null) return false;
        // Identical references return true without consulting the handles.
        if (ReferenceEquals(this, other)) return true;
        return Handle.Equals(other.Handle);
    }
    public override bool Equals(object obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        return obj is URISchemeResponseClass other && Equals(other);
    }
    public override int GetHashCode()
    {
        // Must stay consistent with Equals, since both depend on Handle alone.
        return Handle.GetHashCode();
    }
}
