/*
 * Handle for NTLM auth objects, accepted anywhere an AuthHandle is.
 */
namespace Soup.Internal
{
	using System;

	public class AuthNTLMHandle : AuthHandle
	{
		public AuthNTLMHandle(IntPtr handle) : base(handle)
		{
		}
	}
}
