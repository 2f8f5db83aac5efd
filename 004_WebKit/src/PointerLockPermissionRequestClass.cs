using WebKit.Internal;
using System;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;

namespace WebKit;

/// <summary>
/// Managed view of this type's native class struct. The parameterless constructor allocates a new
/// owned struct instead of wrapping one.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class PointerLockPermissionRequestClass
{
    /// <summary>
    /// An (owned) pointer to the underlying unmanaged structure.
    /// </summary>
    public PointerLockPermissionRequestClassOwnedHandle Handle { get; }
    
    /// <summary>
    /// Constructs a new instance of <see cref="PointerLockPermissionRequestClass"/> using the provided <paramref name="handle"/>.
    /// </summary>
    /// <param name="handle">A pointer to the unmanaged data.</param>
    public PointerLockPermissionRequestClass(PointerLockPermissionRequestClassOwnedHandle handle)
    {
        // The handle is stored as given and never copied. This wrapper and the caller share the
        // struct.
        Handle = handle;
    }

    /// <summary>
    /// Constructs a new instance of <see cref="PointerLockPermissionRequestClass"/>
    /// </summary>
    public PointerLockPermissionRequestClass() : this(PointerLockPermissionRequestClassOwnedHandle.Create())
    {
    }

    /// <summary>
    /// Determines whether the <see cref="PointerLockPermissionRequestClass" /> is equal to another <see cref="PointerLockPermissionRequestClass" />.
    /// </summary>
    /// <param name="other">The <see cref="PointerLockPermissionRequestClass" /> to compare with.</param>
    /// <returns><c>true</c>, if both <see cref="PointerLockPermissionRequestClass" /> are equal, <c>false</c> otherwise.</returns>
    public bool Equals(PointerLockPermissionRequestClass? other)
    {
        if(other is null) return false;
        if(ReferenceEquals(this, other)) return true;

        // Equality and hashing both use the handle, so wrappers over one struct are equal and hash
        // alike.
        return Handle.Equals(other.Handle);
    }

    /// <summary>
    /// Determines whether the <see cref="PointerLockPermissionRequestClass" /> is equal to another <see cref="PointerLockPermissionRequestClass" />.
    /// </summary>
    /// <param name="obj">The <see cref="PointerLockPermissionRequestClass" /> to compare with.</param>
    /// <returns><c>true</c>, if both <see cref="PointerLockPermissionRequestClass" /> are equal, <c>false</c> otherwise.</returns>
    public override bool Equals(object? obj)
    {
        if(ReferenceEquals(this, obj)) return true;

        // Any other type, or null, yields false.
        return obj is PointerLockPermissionRequestClass other && Equals(other);
    }
    
    /// <summary>
    /// Generates a hash code for this <see cref="PointerLockPermissionRequestClass" />.
    /// </summary>
    /// <returns>A hash code for this <see cref="PointerLockPermissionRequestClass" />.</returns>
    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }
}
