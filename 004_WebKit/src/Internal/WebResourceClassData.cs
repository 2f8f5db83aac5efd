using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitWebResourceClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct WebResourceClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
