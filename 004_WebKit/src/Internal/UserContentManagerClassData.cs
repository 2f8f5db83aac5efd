using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitUserContentManagerClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct UserContentManagerClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
