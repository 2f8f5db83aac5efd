using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitGeolocationManagerClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct GeolocationManagerClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
