using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitSettingsClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct SettingsClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
