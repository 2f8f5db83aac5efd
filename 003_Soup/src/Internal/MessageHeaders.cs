namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Raw entry points for soup_message_headers_*. New returns an owned reference.
	/// </summary>
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class MessageHeaders
	{
		[DllImport("Soup", EntryPoint = "soup_message_headers_get_type")]
		public static extern UIntPtr GetGType();

		[DllImport("Soup", EntryPoint = "soup_message_headers_new")]
		public static extern MessageHeadersOwnedHandle New(Soup.MessageHeadersType type);

		[DllImport("Soup", EntryPoint = "soup_message_headers_append")]
		public static extern void Append(MessageHeadersHandle hdrs, GLib.Internal.NonNullableUtf8StringHandle name, GLib.Internal.NonNullableUtf8StringHandle value);

		/// <summary>
		/// The joined string stays owned by the header list.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_message_headers_get_list")]
		public static extern GLib.Internal.NullableUtf8StringUnownedHandle GetList(MessageHeadersHandle hdrs, GLib.Internal.NonNullableUtf8StringHandle name);
	}

	/// <summary>
	/// Base for header list handles. IntPtr.Zero is invalid, and equality compares addresses only.
	/// </summary>
	public abstract class MessageHeadersHandle : SafeHandle, IEquatable<MessageHeadersHandle>
	{
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected MessageHeadersHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}

		/// <summary>
		/// A boxed copy of the header list is a new reference to the same list.
		/// </summary>
		public MessageHeadersOwnedHandle OwnedCopy()
		{
			return new MessageHeadersOwnedHandle(GObject.Internal.Functions.BoxedCopy((GObject.Type) MessageHeaders.GetGType(), handle));
		}

		/// <summary>
		/// Takes a reference that the receiving native call adopts.
		/// </summary>
		public MessageHeadersUnownedHandle UnownedCopy()
		{
			return new MessageHeadersUnownedHandle(GObject.Internal.Functions.BoxedCopy((GObject.Type) MessageHeaders.GetGType(), handle));
		}

		public bool Equals(MessageHeadersHandle? other) => other is not null && handle.Equals(other.handle);

		public override bool Equals(object? obj) => obj is MessageHeadersHandle other && Equals(other);

		public override int GetHashCode() => handle.GetHashCode();
	}

	public class MessageHeadersUnownedHandle : MessageHeadersHandle
	{
		internal MessageHeadersUnownedHandle() : base(false)
		{
		}

		public MessageHeadersUnownedHandle(IntPtr ptr) : base(false)
		{
			SetHandle(ptr);
		}

		protected override bool ReleaseHandle()
		{
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	public class MessageHeadersOwnedHandle : MessageHeadersHandle
	{
		internal MessageHeadersOwnedHandle() : base(true)
		{
		}

		public MessageHeadersOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// Takes its own reference rather than adopting ptr's.
		/// </summary>
		public static MessageHeadersOwnedHandle FromUnowned(IntPtr ptr)
		{
			return new MessageHeadersOwnedHandle(GObject.Internal.Functions.BoxedCopy((GObject.Type) MessageHeaders.GetGType(), ptr));
		}

		protected override bool ReleaseHandle()
		{
			GObject.Internal.Functions.BoxedFree((GObject.Type) MessageHeaders.GetGType(), handle);
			return true;
		}
	}
}
