using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitAuthenticationRequestClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct AuthenticationRequestClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
