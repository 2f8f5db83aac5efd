/*
 * Imports only the native GType getter for the media key system permission request type.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class MediaKeySystemPermissionRequest
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_media_key_system_permission_request_get_type")]
    public static extern nuint GetGType();
}
