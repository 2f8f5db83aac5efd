/*
 * Typed GObject handle for a native cookie manager pointer.
 */
using System;
#nullable enable
namespace WebKit.Internal {
	public class CookieManagerHandle : GObject.Internal.ObjectHandle {
		public CookieManagerHandle(System.IntPtr handle) : base (handle) {}
	}
}
