/*
 * Stores an owned handle set once by either constructor. Equality and hashing both depend only on
 * that handle, so two wrappers around equal handles are interchangeable as keys.
 */
using System;

namespace WebKit;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class URIResponseClass
{
    public WebKit.Internal.URIResponseClassOwnedHandle Handle { get; }
    public URIResponseClass(WebKit.Internal.URIResponseClassOwnedHandle handle)
    {
        this.Handle = handle;
    }
    public URIResponseClass() : this(WebKit.Internal.URIResponseClassOwnedHandle.Create())
    {
    }
    public bool Equals(URIResponseClass other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return Handle.Equals(other.Handle);
    }
    public override bool Equals(object obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        // The type pattern rejects null and objects of other types, so only another
        // URIResponseClass reaches the handle comparison.
        return obj is URIResponseClass other && Equals(other);
    }
    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }
}
