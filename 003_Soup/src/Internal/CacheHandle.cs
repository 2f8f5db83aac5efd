namespace Soup.Internal
{
	using System;

	/// <summary>
	/// Empty subclass naming the handle type for Cache objects.
	/// </summary>
	public class CacheHandle : GObject.Internal.ObjectHandle
	{
		public CacheHandle(IntPtr handle) : base(handle)
		{
		}
	}
}
