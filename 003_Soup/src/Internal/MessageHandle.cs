namespace Soup.Internal
{
	using System;

	/// <summary>
	/// Typed object handle for messages; all behaviour comes from the GObject handle base.
	/// </summary>
	public class MessageHandle : GObject.Internal.ObjectHandle
	{
		public MessageHandle(IntPtr handle) : base(handle)
		{
		}
	}
}
