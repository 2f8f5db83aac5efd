/*
 * Holds an owned handle to the native class structure of the digest auth domain, either supplied
 * or freshly allocated by the parameterless constructor, and treats two wrappers as equal when
 * their handles compare equal.
 */
namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class AuthDomainDigestClass
{
    public Soup.Internal.AuthDomainDigestClassOwnedHandle Handle { get; }

    public AuthDomainDigestClass(Soup.Internal.AuthDomainDigestClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public AuthDomainDigestClass() : this(Soup.Internal.AuthDomainDigestClassOwnedHandle.Create()) {}
    /// <summary>
    /// A null argument gives false; otherwise equality falls to the handles, so distinct wrappers
    /// over the same handle count as equal.
    /// </summary>
    public bool Equals(AuthDomainDigestClass other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return Handle.Equals(other.Handle);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        return obj is AuthDomainDigestClass other && Equals(other);
    }

    public override int GetHashCode() => Handle.GetHashCode();
}
