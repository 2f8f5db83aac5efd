/*
 * Lays out the class structure of the database cookie jar, which holds only the cookie jar's class
 * data. It wraps one such structure in SafeHandles: an abstract base that is invalid at zero and
 * compares by address, and an owned subclass that allocates a zeroed structure in GLib memory and
 * frees it on release.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public partial struct CookieJarDBClassData
	{
		public Soup.Internal.CookieJarClassData ParentClass;
	}

	/// <summary>
	/// Handle to one CookieJarDBClass structure; compared by address.
	/// </summary>
	public abstract class CookieJarDBClassHandle : SafeHandle
	{
		/// <summary>
		/// SafeHandle skips ReleaseHandle for an invalid handle, so a zero pointer is never passed
		/// to Free.
		/// </summary>
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected CookieJarDBClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}

		public bool Equals(CookieJarDBClassHandle? other) => other is not null && handle.Equals(other.handle);

		public override bool Equals(object? obj) => obj is CookieJarDBClassHandle other && Equals(other);

		public override int GetHashCode() => handle.GetHashCode();
	}

	public class CookieJarDBClassOwnedHandle : CookieJarDBClassHandle
	{
		public CookieJarDBClassOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// A zeroed structure in fresh GLib memory, freed with the handle.
		/// </summary>
		public static CookieJarDBClassOwnedHandle Create()
		{
			var ptr = GLib.Functions.Malloc((UIntPtr) Marshal.SizeOf<CookieJarDBClassData>());
			Marshal.StructureToPtr<CookieJarDBClassData>(default, ptr, false);
			return new CookieJarDBClassOwnedHandle(ptr);
		}

		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
