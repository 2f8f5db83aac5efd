using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitHitTestResultClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct HitTestResultClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
