using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitCookieManagerClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct CookieManagerClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
