/*
 * Abstract SafeHandle base that starts at zero and treats zero as invalid, leaving ownership to
 * the subclass's constructor argument.
 */
using System;
using System.Runtime.CompilerServices;

namespace WebKit.Internal
	{ 
	public abstract class InputMethodContextPrivateHandle : System.Runtime.InteropServices.SafeHandle 
	{ 
		public override bool IsInvalid => handle == IntPtr.Zero;

		public InputMethodContextPrivateHandle(bool ownsHandle) : base (IntPtr.Zero, ownsHandle) {}
	} 
 }
