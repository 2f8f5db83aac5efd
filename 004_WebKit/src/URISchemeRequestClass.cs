/*
 * Wraps an owned handle and bases value equality and the hash code on it, so wrapper identity
 * follows handle identity rather than object reference.
 */
using System;

namespace WebKit;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class URISchemeRequestClass
{
    /// <summary>
    /// Get-only, so it is assigned only by a constructor and never changes, which keeps the hash
    /// code stable while an instance sits in a hash set.
    /// </summary>
    public WebKit.Internal.URISchemeRequestClassOwnedHandle Handle { get; }
    public URISchemeRequestClass(WebKit.Internal.URISchemeRequestClassOwnedHandle handle)
    {
        this.Handle = handle;
    }
    public URISchemeRequestClass() : this(WebKit.Internal.URISchemeRequestClassOwnedHandle.Create())
    {
    }
    public bool Equals(URISchemeRequestClass other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return Handle.Equals(other.Handle);
    }
    public override bool Equals(object obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        return obj is URISchemeRequestClass other && Equals(other);
    }
    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }
}
