using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitBackForwardListClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct BackForwardListClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
