/*
 * Mirrors the permission request interface vtable: the parent interface data comes first, then the
 * Allow and Deny slots. Each slot is a cdecl callback that takes the request pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Native layout of WebKitPermissionRequestInterface.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public partial struct PermissionRequestInterfaceData
{
    public GObject.Internal.TypeInterfaceData ParentInterface;
    public AllowCallback Allow;
    public DenyCallback Deny;

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void AllowCallback(IntPtr request);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DenyCallback(IntPtr request);
}
