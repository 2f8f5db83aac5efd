/*
 * Wraps a native automation session pointer as a GObject object handle, with all behaviour coming
 * from the ObjectHandle base.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

namespace WebKit.Internal {
	public class AutomationSessionHandle : GObject.Internal.ObjectHandle
	{
		public AutomationSessionHandle(System.IntPtr handle) : base(handle)
		{
		}
	}
}
