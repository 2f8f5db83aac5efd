/*
 * Typed handle for auth manager objects, over GObject's ObjectHandle.
 */
namespace Soup.Internal
{
	using System;

	public class AuthManagerHandle : GObject.Internal.ObjectHandle
	{
		public AuthManagerHandle(IntPtr handle) : base(handle)
		{
		}
	}
}
