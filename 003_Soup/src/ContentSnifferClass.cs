/*
 * Holds an owned handle to the sniffer's native class structure. Two wrappers are equal when their
 * handles are equal, and the hash code comes from the same handle, so it agrees with Equals.
 */
namespace Soup;

[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class ContentSnifferClass
{
    public Soup.Internal.ContentSnifferClassOwnedHandle Handle { get; }
    public ContentSnifferClass(Soup.Internal.ContentSnifferClassOwnedHandle handle)
    {
        this.Handle = handle;
    }

    /// <summary>
    /// Allocates a fresh native structure through the handle's Create.
    /// </summary>
    public ContentSnifferClass() : this(Soup.Internal.ContentSnifferClassOwnedHandle.Create())
    {
    }
    public bool Equals(ContentSnifferClass? other)
    {
        if(other is null) return false;
        if(ReferenceEquals(this, other)) return true;
        return this.Handle.Equals(other.Handle);
    }

    public override bool Equals(object? obj)
    {
        if(ReferenceEquals(this, obj)) return true;
        if(obj is null) return false;
        return Equals(obj as ContentSnifferClass);
    }

    public override int GetHashCode()
    {
        return this.Handle.GetHashCode();
    }
}
