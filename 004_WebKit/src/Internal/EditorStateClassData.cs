using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitEditorStateClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct EditorStateClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
}
