using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the BackForwardList class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class BackForwardListClass
{
    public Internal.BackForwardListClassOwnedHandle Handle { get; }

    public BackForwardListClass(Internal.BackForwardListClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public BackForwardListClass() : this(Internal.BackForwardListClassOwnedHandle.Create())
    {
    }

    public bool Equals(BackForwardListClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is BackForwardListClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
