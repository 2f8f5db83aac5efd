/*
 * Reuses AuthDomainHandle unchanged, passing the pointer straight to the base constructor.
 */
namespace Soup.Internal
{
	using System;
	using GLib.Internal;

	public class AuthDomainDigestHandle : AuthDomainHandle
	{
		public AuthDomainDigestHandle(IntPtr handle) : base(handle)
		{

		}
	}
}
