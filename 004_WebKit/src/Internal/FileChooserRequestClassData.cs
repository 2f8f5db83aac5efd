using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitFileChooserRequestClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct FileChooserRequestClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
