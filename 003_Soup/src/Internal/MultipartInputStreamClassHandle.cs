/*
 * Lays out the multipart input stream's class structure, which begins with, and holds only, the
 * Gio filter input stream class data. It wraps one such structure in SafeHandles: an abstract base
 * that is invalid at zero and compares by address, and an owned subclass that allocates zeroed
 * GLib memory for it and frees that memory on release.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public partial struct MultipartInputStreamClassData
	{
		public Gio.Internal.FilterInputStreamClassData ParentClass;
	}

	/// <summary>
	/// Handle to one MultipartInputStreamClass structure; compared by address.
	/// </summary>
	public abstract class MultipartInputStreamClassHandle : SafeHandle
	{
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected MultipartInputStreamClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}

		/// <summary>
		/// Two handles are equal only when they point at the same structure; contents are not
		/// compared, and a null argument is unequal.
		/// </summary>
		public bool Equals(MultipartInputStreamClassHandle? other) => other is not null && handle.Equals(other.handle);

		public override bool Equals(object? obj) => obj is MultipartInputStreamClassHandle other && Equals(other);

		public override int GetHashCode() => handle.GetHashCode();
	}

	public class MultipartInputStreamClassOwnedHandle : MultipartInputStreamClassHandle
	{
		public MultipartInputStreamClassOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// A zeroed structure in fresh GLib memory, freed with the handle.
		/// </summary>
		public static MultipartInputStreamClassOwnedHandle Create()
		{
			var ptr = GLib.Functions.Malloc((UIntPtr) Marshal.SizeOf<MultipartInputStreamClassData>());
			Marshal.StructureToPtr<MultipartInputStreamClassData>(default, ptr, false);
			return new MultipartInputStreamClassOwnedHandle(ptr);
		}

		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
