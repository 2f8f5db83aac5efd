using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitUserMessageClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct UserMessageClassData
{
    public GObject.Internal.InitiallyUnownedClassData ParentClass;
}
