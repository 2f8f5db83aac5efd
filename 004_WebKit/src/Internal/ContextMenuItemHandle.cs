/*
 * Typed handle for a context menu item, built on the GObject initially-unowned handle.
 */
using System;
#nullable enable
namespace WebKit.Internal {
	public class ContextMenuItemHandle : GObject.Internal.InitiallyUnownedHandle {
		public ContextMenuItemHandle(System.IntPtr handle) : base (handle) {}
	}
}
