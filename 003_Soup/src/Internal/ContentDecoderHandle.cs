/*
 * Typed handle for content decoder objects, over GObject's ObjectHandle.
 */
namespace Soup.Internal
{
	using System;

	public class ContentDecoderHandle : GObject.Internal.ObjectHandle
	{
		public ContentDecoderHandle(IntPtr handle) : base(handle)
		{
		}
	}
}
