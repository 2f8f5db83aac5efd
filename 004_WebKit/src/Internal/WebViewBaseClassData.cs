/*
 * Mirrors the native web view base class struct: the widget class data followed by four
 * pointer-sized reserved slots.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitWebViewBaseClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct WebViewBaseClassData
{
    public Gtk.Internal.WidgetClassData ParentClass;
    /// <summary>
    /// The reserved pointers keep Marshal.SizeOf equal to the native struct size, which
    /// WebViewBaseClassUnownedHandle.Copy depends on.
    /// </summary>
    public IntPtr WebkitReserved0;
    public IntPtr WebkitReserved1;
    public IntPtr WebkitReserved2;
    public IntPtr WebkitReserved3;
}
