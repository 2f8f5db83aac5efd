/*
 * Wraps a native hit test result object pointer as a GObject handle.
 */
using System;
using System.Runtime.CompilerServices;

namespace WebKit.Internal
	{ 
	public  class HitTestResultHandle : GObject.Internal.ObjectHandle 
	{ 
		public HitTestResultHandle(IntPtr handle) : base(handle) {}
	} 
 }
