using WebKit.Internal;
using System;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;

namespace WebKit;

/// <summary>
/// Unlike the class struct wrappers, there is no parameterless constructor. An instance exists only
/// around a handle supplied by the caller.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class PolicyDecisionPrivate
{
    /// <summary>
    /// An (owned) pointer to the underlying unmanaged structure.
    /// </summary>
    public PolicyDecisionPrivateOwnedHandle Handle { get; }
        
    /// <summary>
    /// Constructs a new instance of <see cref="PolicyDecisionPrivate"/> using the provided <paramref name="handle"/>.
    /// </summary>
    /// <param name="handle">A pointer to the unmanaged data.</param>
    public PolicyDecisionPrivate(PolicyDecisionPrivateOwnedHandle handle)
    {
        // The handle is stored as given and never copied, so disposal is decided by whoever
        // created the handle.
        Handle = handle;
    }

    /// <summary>
    /// Determines whether the <see cref="PolicyDecisionPrivate" /> is equal to another <see cref="PolicyDecisionPrivate" />.
    /// </summary>
    /// <param name="other">The <see cref="PolicyDecisionPrivate" /> to compare with.</param>
    /// <returns><c>true</c>, if both <see cref="PolicyDecisionPrivate" /> are equal, <c>false</c> otherwise.</returns>
    public bool Equals(PolicyDecisionPrivate? other)
    {
        if(other is null) return false;
        if(ReferenceEquals(this, other)) return true;

        // Equality and hashing both use the handle, so separate wrappers over one struct are
        // equal.
        return Handle.Equals(other.Handle);
    }

    /// <summary>
    /// Determines whether the <see cref="PolicyDecisionPrivate" /> is equal to another <see cref="PolicyDecisionPrivate" />.
    /// </summary>
    /// <param name="obj">The <see cref="PolicyDecisionPrivate" /> to compare with.</param>
    /// <returns><c>true</c>, if both <see cref="PolicyDecisionPrivate" /> are equal, <c>false</c> otherwise.</returns>
    public override bool Equals(object? obj)
    {
        if(ReferenceEquals(this, obj)) return true;

        // Any other type, or null, yields false.
        return obj is PolicyDecisionPrivate other && Equals(other);
    }
    
    /// <summary>
    /// Generates a hash code for this <see cref="PolicyDecisionPrivate" />.
    /// </summary>
    /// <returns>A hash code for this <see cref="PolicyDecisionPrivate" />.</returns>
    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }
}
