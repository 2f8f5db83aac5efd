/*
 * Typed GObject handle for a native context menu pointer.
 */
using System;
#nullable enable
namespace WebKit.Internal {
	public class ContextMenuHandle : GObject.Internal.ObjectHandle {
		public ContextMenuHandle(System.IntPtr handle) : base (handle) {}
	}
}
