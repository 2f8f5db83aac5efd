/*
 * Managed wrapper around one AuthClass structure handle, either passed in or freshly created.
 * Equality and hashing both defer to that handle, so two wrappers agree whenever their handles do.
 */
namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class AuthClass
{
    public Soup.Internal.AuthClassOwnedHandle Handle { get; }

    public AuthClass(Soup.Internal.AuthClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public AuthClass() : this(Soup.Internal.AuthClassOwnedHandle.Create()) {}
    public bool Equals(AuthClass other)
    {
        // No == operator is declared here, so this is a reference test, and null is never equal.
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return Handle.Equals(other.Handle);
    }

    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        return obj is AuthClass other && Equals(other);
    }

    public override int GetHashCode() => Handle.GetHashCode();
}
