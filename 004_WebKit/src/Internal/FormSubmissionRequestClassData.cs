using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitFormSubmissionRequestClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct FormSubmissionRequestClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
