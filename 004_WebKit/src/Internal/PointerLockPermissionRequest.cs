/*
 * Imports only the native GType getter for the pointer lock permission request type.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class PointerLockPermissionRequest
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_pointer_lock_permission_request_get_type")]
    public static extern nuint GetGType();
}
