using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitContextMenuClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct ContextMenuClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
