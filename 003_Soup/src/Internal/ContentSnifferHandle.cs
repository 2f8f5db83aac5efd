/*
 * Typed handle for content sniffer objects, over GObject's ObjectHandle.
 */
namespace Soup.Internal
{
	using System;

	public class ContentSnifferHandle : GObject.Internal.ObjectHandle
	{
		public ContentSnifferHandle(IntPtr handle) : base(handle)
		{
		}
	}
}
