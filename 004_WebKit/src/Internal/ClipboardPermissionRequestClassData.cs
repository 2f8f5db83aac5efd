using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitClipboardPermissionRequestClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct ClipboardPermissionRequestClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
