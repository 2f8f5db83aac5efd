/*
 * Declares the content decoder class structure, which is only its GObject parent. Alongside it is
 * a SafeHandle that owns a zeroed GLib allocation of that size and frees it through GLib on
 * release.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public partial struct ContentDecoderClassData
	{
		public GObject.Internal.ObjectClassData ParentClass;
	}

	/// <summary>
	/// Handle to one ContentDecoderClass structure; compared by address.
	/// </summary>
	public abstract class ContentDecoderClassHandle : SafeHandle
	{
		/// <summary>
		/// Zero counts as invalid, so SafeHandle never releases a handle whose pointer was never
		/// set.
		/// </summary>
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected ContentDecoderClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}

		/// <summary>
		/// Two handles of this family are equal when they hold the same pointer, whichever subclass
		/// they are.
		/// </summary>
		public bool Equals(ContentDecoderClassHandle? other) => other is not null && handle.Equals(other.handle);

		public override bool Equals(object? obj) => obj is ContentDecoderClassHandle other && Equals(other);

		public override int GetHashCode() => handle.GetHashCode();
	}

	public class ContentDecoderClassOwnedHandle : ContentDecoderClassHandle
	{
		/// <summary>
		/// ownsHandle is true, so SafeHandle calls ReleaseHandle once the handle is disposed or
		/// finalized.
		/// </summary>
		public ContentDecoderClassOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// A zeroed structure in fresh GLib memory, freed with the handle.
		/// </summary>
		public static ContentDecoderClassOwnedHandle Create()
		{
			var ptr = GLib.Functions.Malloc((UIntPtr) Marshal.SizeOf<ContentDecoderClassData>());
			Marshal.StructureToPtr<ContentDecoderClassData>(default, ptr, false);
			return new ContentDecoderClassOwnedHandle(ptr);
		}

		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
