/*
 * Binds only the GType lookup of the native geolocation permission request.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace WebKit.Internal;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public partial class GeolocationPermissionRequest
{
    [DllImport(ImportResolver.Library, EntryPoint = "webkit_geolocation_permission_request_get_type")]
    public static extern nuint GetGType();
}
