using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitAutomationSessionClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct AutomationSessionClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
