using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitPointerLockPermissionRequestClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct PointerLockPermissionRequestClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
