namespace Soup.Internal
{
	using System;

	public class MultipartInputStreamHandle : GObject.Internal.ObjectHandle
	{
		public MultipartInputStreamHandle(IntPtr handle) : base(handle)
		{
		}
	}
}
