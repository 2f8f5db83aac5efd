/*
 * Typed object handle for cookie jars; all behaviour comes from the GObject handle base.
 */
namespace Soup.Internal
{
	using System;

	public class CookieJarHandle : GObject.Internal.ObjectHandle
	{
		public CookieJarHandle(IntPtr handle) : base(handle)
		{
		}
	}
}
