using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitURISchemeRequestClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct URISchemeRequestClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
