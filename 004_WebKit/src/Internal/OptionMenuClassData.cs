using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitOptionMenuClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct OptionMenuClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
