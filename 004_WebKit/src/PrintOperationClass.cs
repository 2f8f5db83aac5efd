using WebKit.Internal;
using System;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;

namespace WebKit;

/// <summary>
/// Managed view of the native class struct for PrintOperation. The parameterless constructor
/// allocates a fresh owned struct.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class PrintOperationClass
{
    /// <summary>
    /// An (owned) pointer to the underlying unmanaged structure.
    /// </summary>
    public PrintOperationClassOwnedHandle Handle { get; }
    
    /// <summary>
    /// Constructs a new instance of <see cref="PrintOperationClass"/> using the provided <paramref name="handle"/>.
    /// </summary>
    /// <param name="handle">A pointer to the unmanaged data.</param>
    public PrintOperationClass(PrintOperationClassOwnedHandle handle)
    {
        // The handle is stored as given and never copied.
        Handle = handle;
    }

    /// <summary>
    /// Constructs a new instance of <see cref="PrintOperationClass"/>
    /// </summary>
    public PrintOperationClass() : this(PrintOperationClassOwnedHandle.Create())
    {
    }

    /// <summary>
    /// Determines whether the <see cref="PrintOperationClass" /> is equal to another <see cref="PrintOperationClass" />.
    /// </summary>
    /// <param name="other">The <see cref="PrintOperationClass" /> to compare with.</param>
    /// <returns><c>true</c>, if both <see cref="PrintOperationClass" /> are equal, <c>false</c> otherwise.</returns>
    public bool Equals(PrintOperationClass? other)
    {
        if(other is null) return false;
        if(ReferenceEquals(this, other)) return true;

        // Equality and hashing both use the handle, so wrappers over one struct are equal.
        return Handle.Equals(other.Handle);
    }

    /// <summary>
    /// Determines whether the <see cref="PrintOperationClass" /> is equal to another <see cref="PrintOperationClass" />.
    /// </summary>
    /// <param name="obj">The <see cref="PrintOperationClass" /> to compare with.</param>
    /// <returns><c>true</c>, if both <see cref="PrintOperationClass" /> are equal, <c>false</c> otherwise.</returns>
    public override bool Equals(object? obj)
    {
        if(ReferenceEquals(this, obj)) return true;

        // Any other type, or null, yields false.
        return obj is PrintOperationClass other && Equals(other);
    }
    
    /// <summary>
    /// Generates a hash code for this <see cref="PrintOperationClass" />.
    /// </summary>
    /// <returns>A hash code for this <see cref="PrintOperationClass" />.</returns>
    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }
}
