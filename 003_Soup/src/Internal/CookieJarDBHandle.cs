/*
 * Typed object handle for database cookie jars, adding nothing to its base.
 */
namespace Soup.Internal
{
	using System;

	public class CookieJarDBHandle : CookieJarHandle
	{
		public CookieJarDBHandle(IntPtr handle) : base(handle)
		{
		}
	}
}
