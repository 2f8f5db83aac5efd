using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitNotificationPermissionRequestClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct NotificationPermissionRequestClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
