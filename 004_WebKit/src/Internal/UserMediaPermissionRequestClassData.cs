using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitUserMediaPermissionRequestClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct UserMediaPermissionRequestClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
