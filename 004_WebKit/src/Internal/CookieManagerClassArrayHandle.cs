/*
 * Base for handles to native arrays of cookie manager class structures: a zero pointer is invalid,
 * and each subclass states ownership.
 */
using System;
#nullable enable
namespace WebKit.Internal {
	public abstract class CookieManagerClassArrayHandle : System.Runtime.InteropServices.SafeHandle {
		public sealed override bool IsInvalid {
			get { return this.handle == System.IntPtr.Zero; }
		}
	    protected CookieManagerClassArrayHandle(bool ownsHandle) : base(System.IntPtr.Zero, ownsHandle)
	    {
	    }
	}
}
