/*
 * Typed handle for auth objects; the NTLM and Negotiate handles derive from it.
 */
namespace Soup.Internal
{
	using System;

	public class AuthHandle : GObject.Internal.ObjectHandle
	{
		public AuthHandle(IntPtr handle) : base(handle)
		{
		}
	}
}
