using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitPrintOperationClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct PrintOperationClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
