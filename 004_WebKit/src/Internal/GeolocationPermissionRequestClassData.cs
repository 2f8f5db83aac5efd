using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitGeolocationPermissionRequestClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct GeolocationPermissionRequestClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
