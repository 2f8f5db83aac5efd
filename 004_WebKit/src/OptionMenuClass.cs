using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the OptionMenu class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class OptionMenuClass
{
    public Internal.OptionMenuClassOwnedHandle Handle { get; }

    public OptionMenuClass(Internal.OptionMenuClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public OptionMenuClass() : this(Internal.OptionMenuClassOwnedHandle.Create())
    {
    }

    public bool Equals(OptionMenuClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is OptionMenuClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
