using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the Download class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class DownloadClass
{
    public Internal.DownloadClassOwnedHandle Handle { get; }

    public DownloadClass(Internal.DownloadClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public DownloadClass() : this(Internal.DownloadClassOwnedHandle.Create())
    {
    }

    public bool Equals(DownloadClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is DownloadClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
