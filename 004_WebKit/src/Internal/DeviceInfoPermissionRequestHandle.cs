/*
 * Wraps a native DeviceInfoPermissionRequest pointer in the shared GObject object handle.
 */
namespace WebKit.Internal {
	using System;

	public class DeviceInfoPermissionRequestHandle : GObject.Internal.ObjectHandle {
		public DeviceInfoPermissionRequestHandle(nint handle) : base(handle) { }
	}
}
