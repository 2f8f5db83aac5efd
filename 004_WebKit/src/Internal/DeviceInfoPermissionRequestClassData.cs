using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitDeviceInfoPermissionRequestClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct DeviceInfoPermissionRequestClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
