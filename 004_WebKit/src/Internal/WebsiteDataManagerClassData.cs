using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitWebsiteDataManagerClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct WebsiteDataManagerClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
