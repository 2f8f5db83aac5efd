/*
 * Holds one AuthDomainClass structure handle, given or freshly created, and bases Equals and
 * GetHashCode on it so wrappers can serve as dictionary keys.
 */
namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class AuthDomainClass
{
    public Soup.Internal.AuthDomainClassOwnedHandle Handle { get; }

    public AuthDomainClass(Soup.Internal.AuthDomainClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public AuthDomainClass() : this(Soup.Internal.AuthDomainClassOwnedHandle.Create()) {}
    public bool Equals(AuthDomainClass other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return Handle.Equals(other.Handle);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        return obj is AuthDomainClass other && Equals(other);
    }

    /// <summary>
    /// Agrees with Equals because both read only Handle, which has no setter and so never changes
    /// after construction.
    /// </summary>
    public override int GetHashCode() => Handle.GetHashCode();
}
