/*
 * Wraps an owned handle to the native class structure of the auth manager; the parameterless
 * constructor allocates a new one through Create.
 */
namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
public sealed class AuthManagerClass
{
    public Soup.Internal.AuthManagerClassOwnedHandle Handle { get; }

    public AuthManagerClass(Soup.Internal.AuthManagerClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public AuthManagerClass() : this(Soup.Internal.AuthManagerClassOwnedHandle.Create()) {}
    public bool Equals(AuthManagerClass other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return Handle.Equals(other.Handle);
    }

    /// <summary>
    /// Matches only another AuthManagerClass and then compares handles, the same equality
    /// GetHashCode follows by hashing the handle.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (ReferenceEquals(this, obj)) return true;
        return obj is AuthManagerClass other && Equals(other);
    }

    public override int GetHashCode() => Handle.GetHashCode();
}
