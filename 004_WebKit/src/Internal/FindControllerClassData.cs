using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitFindControllerClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct FindControllerClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
