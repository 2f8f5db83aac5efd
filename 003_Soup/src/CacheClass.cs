/*
 * Wraps an owned handle to the native cache class structure and bases equality and hashing on that
 * handle, not on the wrapper's identity.
 */
namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class CacheClass
{
    public Soup.Internal.CacheClassOwnedHandle Handle { get; }

    public CacheClass(Soup.Internal.CacheClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public CacheClass() : this(Soup.Internal.CacheClassOwnedHandle.Create()) {}
    /// <summary>
    /// Returns false for null and true at once for the same wrapper, and only then compares the two
    /// handles.
    /// </summary>
    public bool Equals(CacheClass other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return Handle.Equals(other.Handle);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        return obj is CacheClass other && Equals(other);
    }

    public override int GetHashCode() => Handle.GetHashCode();
}
