using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitURIRequestClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct URIRequestClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
