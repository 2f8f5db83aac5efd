/*
 * Wraps a native authentication request pointer as a GObject object handle, leaving all handling
 * to the ObjectHandle base.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

namespace WebKit.Internal {
	public class AuthenticationRequestHandle : GObject.Internal.ObjectHandle
	{
		public AuthenticationRequestHandle(System.IntPtr handle) : base(handle)
		{
		}
	}
}
