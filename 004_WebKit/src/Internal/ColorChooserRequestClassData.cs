using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitColorChooserRequestClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct ColorChooserRequestClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
