using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitDownloadClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct DownloadClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
