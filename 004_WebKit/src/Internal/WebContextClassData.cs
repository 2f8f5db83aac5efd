using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitWebContextClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct WebContextClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
