/*
 * Holds an owned handle to the cookie jar's native class structure. Equality and hashing both come
 * from that handle, and a reference check short-circuits Equals first.
 */
namespace Soup;

[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class CookieJarClass
{
    public Soup.Internal.CookieJarClassOwnedHandle Handle { get; }
    public CookieJarClass(Soup.Internal.CookieJarClassOwnedHandle handle)
    {
        this.Handle = handle;
    }

    /// <summary>
    /// Creates a new native structure through the handle's Create, rather than wrapping an existing
    /// one.
    /// </summary>
    public CookieJarClass() : this(Soup.Internal.CookieJarClassOwnedHandle.Create())
    {
    }
    public bool Equals(CookieJarClass? other)
    {
        if(other is null) return false;
        if(ReferenceEquals(this, other)) return true;
        return this.Handle.Equals(other.Handle);
    }

    public override bool Equals(object? obj)
    {
        if(ReferenceEquals(this, obj)) return true;
        if(obj is null) return false;
        return Equals(obj as CookieJarClass);
    }

    public override int GetHashCode()
    {
        return this.Handle.GetHashCode();
    }
}
