/*
 * Describes the content sniffer class structure, which is the GObject parent alone, and a
 * SafeHandle subclass that owns one GLib allocation of it. Create zero-fills the block, and
 * ReleaseHandle frees it through GLib.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public partial struct ContentSnifferClassData
	{
		public GObject.Internal.ObjectClassData ParentClass;
	}

	/// <summary>
	/// Handle to one ContentSnifferClass structure; compared by address.
	/// </summary>
	public abstract class ContentSnifferClassHandle : SafeHandle
	{
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected ContentSnifferClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}

		/// <summary>
		/// Compares only the stored pointers, so any two handles of this family over one address
		/// are equal.
		/// </summary>
		public bool Equals(ContentSnifferClassHandle? other) => other is not null && handle.Equals(other.handle);

		public override bool Equals(object? obj) => obj is ContentSnifferClassHandle other && Equals(other);

		public override int GetHashCode() => handle.GetHashCode();
	}

	public class ContentSnifferClassOwnedHandle : ContentSnifferClassHandle
	{
		public ContentSnifferClassOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// A zeroed structure in fresh GLib memory, freed with the handle.
		/// </summary>
		public static ContentSnifferClassOwnedHandle Create()
		{
			// Allocates exactly the marshaled size of ContentSnifferClassData before the zeroed
			// default is written into it.
			var ptr = GLib.Functions.Malloc((UIntPtr) Marshal.SizeOf<ContentSnifferClassData>());
			Marshal.StructureToPtr<ContentSnifferClassData>(default, ptr, false);
			return new ContentSnifferClassOwnedHandle(ptr);
		}

		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
