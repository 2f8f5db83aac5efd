using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitURIResponseClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct URIResponseClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
