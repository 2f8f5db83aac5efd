/*
 * Binds the native function that returns the GType id of the clipboard permission request, as a
 * native unsigned integer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class ClipboardPermissionRequest
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_clipboard_permission_request_get_type")]
    public static extern nuint GetGType();
}
