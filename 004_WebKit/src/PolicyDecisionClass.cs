using WebKit.Internal;
using System;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;

namespace WebKit;

/// <summary>
/// Managed view of the native class struct for PolicyDecision. The parameterless constructor
/// allocates a fresh owned struct.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class PolicyDecisionClass
{
    /// <summary>
    /// An (owned) pointer to the underlying unmanaged structure.
    /// </summary>
    public PolicyDecisionClassOwnedHandle Handle { get; }
    
    /// <summary>
    /// Constructs a new instance of <see cref="PolicyDecisionClass"/> using the provided <paramref name="handle"/>.
    /// </summary>
    /// <param name="handle">A pointer to the unmanaged data.</param>
    public PolicyDecisionClass(PolicyDecisionClassOwnedHandle handle)
    {
        // The handle is stored as given and never copied.
        Handle = handle;
    }

    /// <summary>
    /// Constructs a new instance of <see cref="PolicyDecisionClass"/>
    /// </summary>
    public PolicyDecisionClass() : this(PolicyDecisionClassOwnedHandle.Create())
    {
    }

    /// <summary>
    /// Determines whether the <see cref="PolicyDecisionClass" /> is equal to another <see cref="PolicyDecisionClass" />.
    /// </summary>
    /// <param name="other">The <see cref="PolicyDecisionClass" /> to compare with.</param>
    /// <returns><c>true</c>, if both <see cref="PolicyDecisionClass" /> are equal, <c>false</c> otherwise.</returns>
    public bool Equals(PolicyDecisionClass? other)
    {
        if(other is null) return false;
        if(ReferenceEquals(this, other)) return true;

        // Equality and hashing both use the handle, so wrappers over one struct are equal.
        return Handle.Equals(other.Handle);
    }

    /// <summary>
    /// Determines whether the <see cref="PolicyDecisionClass" /> is equal to another <see cref="PolicyDecisionClass" />.
    /// </summary>
    /// <param name="obj">The <see cref="PolicyDecisionClass" /> to compare with.</param>
    /// <returns><c>true</c>, if both <see cref="PolicyDecisionClass" /> are equal, <c>false</c> otherwise.</returns>
    public override bool Equals(object? obj)
    {
        if(ReferenceEquals(this, obj)) return true;

        // Any other type, or null, yields false.
        return obj is PolicyDecisionClass other && Equals(other);
    }
    
    /// <summary>
    /// Generates a hash code for this <see cref="PolicyDecisionClass" />.
    /// </summary>
    /// <returns>A hash code for this <see cref="PolicyDecisionClass" />.</returns>
    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }
}
