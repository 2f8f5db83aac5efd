/*
 * Typed object handle for text cookie jars, adding nothing to its base.
 */
namespace Soup.Internal
{
	using System;

	public class CookieJarTextHandle : CookieJarHandle
	{
		public CookieJarTextHandle(IntPtr handle) : base(handle)
		{
		}
	}
}
