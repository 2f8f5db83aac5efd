using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitContextMenuItemClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct ContextMenuItemClassData
{
    public GObject.Internal.InitiallyUnownedClassData ParentClass;
}
