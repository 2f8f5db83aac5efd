using WebKit.Internal;
using System;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;

namespace WebKit;

/// <summary>
/// Managed view of the interface's native vtable struct. The parameterless constructor allocates a
/// fresh owned struct through Create instead of wrapping an existing one.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class PermissionRequestInterface
{
    /// <summary>
    /// An (owned) pointer to the underlying unmanaged structure.
    /// </summary>
    public PermissionRequestInterfaceOwnedHandle Handle { get; }
    
    /// <summary>
    /// Constructs a new instance of <see cref="PermissionRequestInterface"/> using the provided <paramref name="handle"/>.
    /// </summary>
    /// <param name="handle">A pointer to the unmanaged data.</param>
    public PermissionRequestInterface(PermissionRequestInterfaceOwnedHandle handle)
    {
        // The handle is stored as given and never copied, so this wrapper and the caller share one
        // native struct.
        Handle = handle;
    }

    /// <summary>
    /// Constructs a new instance of <see cref="PermissionRequestInterface"/>
    /// </summary>
    public PermissionRequestInterface() : this(PermissionRequestInterfaceOwnedHandle.Create())
    {
    }

    /// <summary>
    /// Determines whether the <see cref="PermissionRequestInterface" /> is equal to another <see cref="PermissionRequestInterface" />.
    /// </summary>
    /// <param name="other">The <see cref="PermissionRequestInterface" /> to compare with.</param>
    /// <returns><c>true</c>, if both <see cref="PermissionRequestInterface" /> are equal, <c>false</c> otherwise.</returns>
    public bool Equals(PermissionRequestInterface? other)
    {
        if(other is null) return false;
        if(ReferenceEquals(this, other)) return true;

        // Equality and hashing both defer to the handle. Two wrappers around the same struct
        // compare equal and hash alike, even when they are different objects.
        return Handle.Equals(other.Handle);
    }

    /// <summary>
    /// Determines whether the <see cref="PermissionRequestInterface" /> is equal to another <see cref="PermissionRequestInterface" />.
    /// </summary>
    /// <param name="obj">The <see cref="PermissionRequestInterface" /> to compare with.</param>
    /// <returns><c>true</c>, if both <see cref="PermissionRequestInterface" /> are equal, <c>false</c> otherwise.</returns>
    public override bool Equals(object? obj)
    {
        if(ReferenceEquals(this, obj)) return true;

        // Any other type, or null, yields false. Only the typed overload compares handles.
        return obj is PermissionRequestInterface other && Equals(other);
    }
    
    /// <summary>
    /// Generates a hash code for this <see cref="PermissionRequestInterface" />.
    /// </summary>
    /// <returns>A hash code for this <see cref="PermissionRequestInterface" />.</returns>
    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }
}
