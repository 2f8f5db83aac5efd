using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitFaviconDatabaseClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct FaviconDatabaseClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
