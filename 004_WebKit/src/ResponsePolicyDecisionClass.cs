using WebKit.Internal;
using System;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;

namespace WebKit;

/// <summary>
/// Managed view of the native class struct for ResponsePolicyDecision. The parameterless
/// constructor allocates a fresh owned struct.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class ResponsePolicyDecisionClass
{
    /// <summary>
    /// An (owned) pointer to the underlying unmanaged structure.
    /// </summary>
    public ResponsePolicyDecisionClassOwnedHandle Handle { get; }
    
    /// <summary>
    /// Constructs a new instance of <see cref="ResponsePolicyDecisionClass"/> using the provided <paramref name="handle"/>.
    /// </summary>
    /// <param name="handle">A pointer to the unmanaged data.</param>
    public ResponsePolicyDecisionClass(ResponsePolicyDecisionClassOwnedHandle handle)
    {
        // The handle is stored as given and never copied, so this wrapper and the caller share the
        // struct.
        Handle = handle;
    }

    /// <summary>
    /// Constructs a new instance of <see cref="ResponsePolicyDecisionClass"/>
    /// </summary>
    public ResponsePolicyDecisionClass() : this(ResponsePolicyDecisionClassOwnedHandle.Create())
    {
    }

    /// <summary>
    /// Determines whether the <see cref="ResponsePolicyDecisionClass" /> is equal to another <see cref="ResponsePolicyDecisionClass" />.
    /// </summary>
    /// <param name="other">The <see cref="ResponsePolicyDecisionClass" /> to compare with.</param>
    /// <returns><c>true</c>, if both <see cref="ResponsePolicyDecisionClass" /> are equal, <c>false</c> otherwise.</returns>
    public bool Equals(ResponsePolicyDecisionClass? other)
    {
        if(other is null) return false;
        if(ReferenceEquals(this, other)) return true;

        // Equality and hashing both use the handle, so wrappers over one struct are equal and hash
        // alike.
        return Handle.Equals(other.Handle);
    }

    /// <summary>
    /// Determines whether the <see cref="ResponsePolicyDecisionClass" /> is equal to another <see cref="ResponsePolicyDecisionClass" />.
    /// </summary>
    /// <param name="obj">The <see cref="ResponsePolicyDecisionClass" /> to compare with.</param>
    /// <returns><c>true</c>, if both <see cref="ResponsePolicyDecisionClass" /> are equal, <c>false</c> otherwise.</returns>
    public override bool Equals(object? obj)
    {
        if(ReferenceEquals(this, obj)) return true;

        // Any other type, or null, yields false.
        return obj is ResponsePolicyDecisionClass other && Equals(other);
    }
    
    /// <summary>
    /// Generates a hash code for this <see cref="ResponsePolicyDecisionClass" />.
    /// </summary>
    /// <returns>A hash code for this <see cref="ResponsePolicyDecisionClass" />.</returns>
    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }
}
