/*
 * Wraps a native FaviconDatabase pointer in the shared GObject object handle.
 */
namespace WebKit.Internal {
	using System;

	public class FaviconDatabaseHandle : GObject.Internal.ObjectHandle {
		public FaviconDatabaseHandle(nint handle) : base(handle) { }
	}
}
