/*
 * Wraps a native Download pointer in the shared GObject object handle.
 */
namespace WebKit.Internal {
	using System;

	public class DownloadHandle : GObject.Internal.ObjectHandle {
		public DownloadHandle(nint handle) : base(handle) { }
	}
}
