using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the AutomationSession class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class AutomationSessionClass
{
    public Internal.AutomationSessionClassOwnedHandle Handle { get; }

    public AutomationSessionClass(Internal.AutomationSessionClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public AutomationSessionClass() : this(Internal.AutomationSessionClassOwnedHandle.Create())
    {
    }

    public bool Equals(AutomationSessionClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is AutomationSessionClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
