/*
 * Binds only the native function that returns the GType of the WebKit device info permission
 * request.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
#nullable enable
namespace WebKit.Internal {
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class DeviceInfoPermissionRequest {
		[DllImport("WebKit", EntryPoint = "webkit_device_info_permission_request_get_type")]
		public static extern nuint GetGType();
	}
}
