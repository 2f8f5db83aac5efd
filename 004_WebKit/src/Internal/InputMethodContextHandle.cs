/*
 * Wraps a native input method context object pointer as a GObject handle.
 */
using System;
using System.Runtime.CompilerServices;

namespace WebKit.Internal
	{ 
	public  class InputMethodContextHandle : GObject.Internal.ObjectHandle 
	{ 
		public InputMethodContextHandle(IntPtr handle) : base(handle) {}
	} 
 }
