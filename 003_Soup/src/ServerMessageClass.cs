using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Soup;

/// <summary>
/// *undocumented*
/// </summary>
[UnsupportedOSPlatform("OSX"), UnsupportedOSPlatform("Windows")]
public sealed class ServerMessageClass
{
    public Soup.Internal.ServerMessageClassOwnedHandle Handle { get; }

    public ServerMessageClass(Soup.Internal.ServerMessageClassOwnedHandle handle)
    {
        Handle = handle;
    }

    /// <summary>
    /// *undocumented*
    /// </summary>
    public ServerMessageClass() : this(Soup.Internal.ServerMessageClassOwnedHandle.Create())
    {
    }

    /// <summary>
    /// Checks if this instance and <paramref name="other"/> point to the same unmanaged memory.
    /// </summary>
    /// <remarks>
    /// In other words: if both point to the same native object.
    /// </remarks>
    public bool Equals(ServerMessageClass? other)
    {
        if (other is null)
        {
            return false;
        }

        // Two wrappers are equal when they share the same native handle, even if they are
        // different managed objects.
        return ReferenceEquals(this, other) || Handle.Equals(other.Handle);
    }

    public override bool Equals(object? obj)
    {
        return ReferenceEquals(this, obj) || obj is ServerMessageClass other && Equals(other);
    }

    public override int GetHashCode()
    {
        // The hash comes from Handle, so wrappers that Equals treats as equal also hash alike.
        return Handle.GetHashCode();
    }
}
