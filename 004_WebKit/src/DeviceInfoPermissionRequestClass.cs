using System.Runtime.Versioning;

namespace WebKit;

/// <summary>
/// Holds an owned handle to the DeviceInfoPermissionRequest class structure. Two instances are equal exactly when their
/// handles are equal.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class DeviceInfoPermissionRequestClass
{
    public Internal.DeviceInfoPermissionRequestClassOwnedHandle Handle { get; }

    public DeviceInfoPermissionRequestClass(Internal.DeviceInfoPermissionRequestClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public DeviceInfoPermissionRequestClass() : this(Internal.DeviceInfoPermissionRequestClassOwnedHandle.Create())
    {
    }

    public bool Equals(DeviceInfoPermissionRequestClass? other) => other is not null && Handle.Equals(other.Handle);

    public override bool Equals(object? obj) => obj is DeviceInfoPermissionRequestClass other && Equals(other);

    public override int GetHashCode() => Handle.GetHashCode();
}
