/*
 * Handle for Negotiate auth objects, accepted anywhere an AuthHandle is.
 */
namespace Soup.Internal
{
	using System;

	public class AuthNegotiateHandle : AuthHandle
	{
		public AuthNegotiateHandle(IntPtr handle) : base(handle)
		{
		}
	}
}
