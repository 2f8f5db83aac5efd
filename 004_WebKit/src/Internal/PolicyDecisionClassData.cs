/*
 * Mirrors the native policy decision class struct: the parent object class, followed by eight
 * reserved pointer slots that keep the size matching the native layout.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitPolicyDecisionClass.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct PolicyDecisionClassData
{
    public GObject.Internal.ObjectClassData ParentClass;
    public IntPtr WebkitReserved0;
    public IntPtr WebkitReserved1;
    public IntPtr WebkitReserved2;
    public IntPtr WebkitReserved3;
    public IntPtr WebkitReserved4;
    public IntPtr WebkitReserved5;
    public IntPtr WebkitReserved6;
    public IntPtr WebkitReserved7;
}
