/*
 * Wraps a native back-forward list pointer as a GObject object handle; the ObjectHandle base
 * supplies all behaviour.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

namespace WebKit.Internal {
	public class BackForwardListHandle : GObject.Internal.ObjectHandle
	{
		public BackForwardListHandle(System.IntPtr handle) : base(handle)
		{
		}
	}
}
