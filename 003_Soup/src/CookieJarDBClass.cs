/*
 * Holds an owned handle to the database jar's native class structure. Equals falls back to
 * comparing handles after the null and reference checks, and GetHashCode uses the same handle.
 */
namespace Soup;

[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class CookieJarDBClass
{
    public Soup.Internal.CookieJarDBClassOwnedHandle Handle { get; }
    public CookieJarDBClass(Soup.Internal.CookieJarDBClassOwnedHandle handle)
    {
        this.Handle = handle;
    }

    /// <summary>
    /// Allocates a fresh native structure through CookieJarDBClassOwnedHandle.Create.
    /// </summary>
    public CookieJarDBClass() : this(Soup.Internal.CookieJarDBClassOwnedHandle.Create())
    {
    }
    public bool Equals(CookieJarDBClass? other)
    {
        if(other is null) return false;
        if(ReferenceEquals(this, other)) return true;
        return this.Handle.Equals(other.Handle);
    }

    public override bool Equals(object? obj)
    {
        if(ReferenceEquals(this, obj)) return true;
        if(obj is null) return false;
        return Equals(obj as CookieJarDBClass);
    }

    public override int GetHashCode()
    {
        return this.Handle.GetHashCode();
    }
}
