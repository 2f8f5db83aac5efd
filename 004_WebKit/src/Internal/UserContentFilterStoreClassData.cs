using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitUserContentFilterStoreClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct UserContentFilterStoreClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
