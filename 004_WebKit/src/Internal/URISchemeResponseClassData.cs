using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitURISchemeResponseClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct URISchemeResponseClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
