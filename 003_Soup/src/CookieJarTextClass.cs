/*
 * Holds an owned handle to the text jar's native class structure. Two wrappers are equal when they
 * are the same object or their handles are equal, and the hash is taken from that handle to match.
 */
namespace Soup;

[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class CookieJarTextClass
{
    public Soup.Internal.CookieJarTextClassOwnedHandle Handle { get; }
    public CookieJarTextClass(Soup.Internal.CookieJarTextClassOwnedHandle handle)
    {
        this.Handle = handle;
    }

    /// <summary>
    /// Without an argument, a new native structure is allocated through the handle's Create.
    /// </summary>
    public CookieJarTextClass() : this(Soup.Internal.CookieJarTextClassOwnedHandle.Create())
    {
    }
    public bool Equals(CookieJarTextClass? other)
    {
        if(other is null) return false;
        if(ReferenceEquals(this, other)) return true;
        return this.Handle.Equals(other.Handle);
    }

    public override bool Equals(object? obj)
    {
        if(ReferenceEquals(this, obj)) return true;
        if(obj is null) return false;
        return Equals(obj as CookieJarTextClass);
    }

    public override int GetHashCode()
    {
        return this.Handle.GetHashCode();
    }
}
