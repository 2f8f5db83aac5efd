/*
 * Lays out the text cookie jar's class structure, whose only field is the parent cookie jar class
 * data. The abstract handle treats zero as invalid and compares by pointer. The owned handle
 * either adopts a pointer given to it or creates a zeroed block, and it gives the memory back to
 * GLib when released.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public partial struct CookieJarTextClassData
	{
		public Soup.Internal.CookieJarClassData ParentClass;
	}

	/// <summary>
	/// Handle to one CookieJarTextClass structure; compared by address.
	/// </summary>
	public abstract class CookieJarTextClassHandle : SafeHandle
	{
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected CookieJarTextClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}

		public bool Equals(CookieJarTextClassHandle? other) => other is not null && handle.Equals(other.handle);

		public override bool Equals(object? obj) => obj is CookieJarTextClassHandle other && Equals(other);

		public override int GetHashCode() => handle.GetHashCode();
	}

	public class CookieJarTextClassOwnedHandle : CookieJarTextClassHandle
	{
		public CookieJarTextClassOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// A zeroed structure in fresh GLib memory, freed with the handle.
		/// </summary>
		public static CookieJarTextClassOwnedHandle Create()
		{
			var ptr = GLib.Functions.Malloc((UIntPtr) Marshal.SizeOf<CookieJarTextClassData>());
			Marshal.StructureToPtr<CookieJarTextClassData>(default, ptr, false);
			return new CookieJarTextClassOwnedHandle(ptr);
		}

		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
