/*
 * Typed handle for auth domain objects, built on GObject's ObjectHandle.
 */
namespace Soup.Internal
{
	using System;

	public class AuthDomainHandle : GObject.Internal.ObjectHandle
	{
		public AuthDomainHandle(IntPtr handle) : base(handle)
		{
		}
	}
}
