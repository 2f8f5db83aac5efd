/*
 * Wraps the boxed message body type in SafeHandles. The base handle compares by address and can
 * make an owned copy through the boxed copy function for the body's GType. The unowned subclass
 * only borrows a pointer and throws if asked to release it. The owned subclass frees its pointer
 * with the boxed free function when it is disposed.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class MessageBody
	{
		[DllImport("Soup", EntryPoint = "soup_message_body_get_type")]
		public static extern UIntPtr GetGType();
	}

	/// <summary>
	/// Base for MessageBody handles. IntPtr.Zero is invalid, and equality compares addresses only.
	/// </summary>
	public abstract class MessageBodyHandle : SafeHandle, IEquatable<MessageBodyHandle>
	{
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected MessageBodyHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}

		/// <summary>
		/// Each call returns a new handle that must be disposed separately; this handle keeps its
		/// own pointer.
		/// </summary>
		public MessageBodyOwnedHandle OwnedCopy()
		{
			return new MessageBodyOwnedHandle(GObject.Internal.Functions.BoxedCopy((GObject.Type) MessageBody.GetGType(), handle));
		}

		public bool Equals(MessageBodyHandle? other) => other is not null && handle.Equals(other.handle);

		public override bool Equals(object? obj) => obj is MessageBodyHandle other && Equals(other);

		public override int GetHashCode() => handle.GetHashCode();
	}

	public class MessageBodyUnownedHandle : MessageBodyHandle
	{
		/// <summary>
		/// The parameterless form lets the interop marshaller create the handle before it sets the
		/// pointer.
		/// </summary>
		internal MessageBodyUnownedHandle() : base(false)
		{
		}

		public MessageBodyUnownedHandle(IntPtr ptr) : base(false)
		{
			SetHandle(ptr);
		}

		protected override bool ReleaseHandle()
		{
			// The base is built with ownsHandle false, so SafeHandle does not call this on
			// dispose.
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	public class MessageBodyOwnedHandle : MessageBodyHandle
	{
		internal MessageBodyOwnedHandle() : base(true)
		{
		}

		public MessageBodyOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// Takes its own boxed copy rather than adopting ptr.
		/// </summary>
		public static MessageBodyOwnedHandle FromUnowned(IntPtr ptr)
		{
			// Disposing the returned handle frees only the copy, never ptr itself.
			return new MessageBodyOwnedHandle(GObject.Internal.Functions.BoxedCopy((GObject.Type) MessageBody.GetGType(), ptr));
		}

		protected override bool ReleaseHandle()
		{
			// Uses the same GType as the copy calls, so memory from BoxedCopy goes back through
			// the matching free.
			GObject.Internal.Functions.BoxedFree((GObject.Type) MessageBody.GetGType(), handle);
			return true;
		}
	}
}
