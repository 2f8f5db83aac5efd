/*
 * Holds an owned handle to the native content decoder class structure, allocating a fresh one when
 * no handle is given.
 */
namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class ContentDecoderClass
{
    public Soup.Internal.ContentDecoderClassOwnedHandle Handle { get; }

    public ContentDecoderClass(Soup.Internal.ContentDecoderClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public ContentDecoderClass() : this(Soup.Internal.ContentDecoderClassOwnedHandle.Create()) {}
    public bool Equals(ContentDecoderClass other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return Handle.Equals(other.Handle);
    }

    /// <summary>
    /// Any object that is not a ContentDecoderClass, including null, compares unequal; otherwise
    /// the handles decide, consistent with GetHashCode hashing the handle.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        return obj is ContentDecoderClass other && Equals(other);
    }

    public override int GetHashCode() => Handle.GetHashCode();
}
