/*
 * Typed handle for multipart input streams, adding nothing to the filter-stream base.
 */
namespace Soup.Internal
{
	using System;

	public class MultipartInputStreamHandle : Gio.Internal.FilterInputStreamHandle
	{
		public MultipartInputStreamHandle(IntPtr handle) : base(handle)
		{
		}
	}
}
