/*
 * Base for handles to native arrays of item class structures: a zero pointer is invalid, and each
 * subclass passes whether it owns the memory.
 */
using System;
#nullable enable
namespace WebKit.Internal {
	public abstract class ContextMenuItemClassArrayHandle : System.Runtime.InteropServices.SafeHandle {
		public sealed override bool IsInvalid {
			get { return this.handle == System.IntPtr.Zero; }
		}
	    protected ContextMenuItemClassArrayHandle(bool ownsHandle) : base(System.IntPtr.Zero, ownsHandle)
	    {
	    }
	}
}
