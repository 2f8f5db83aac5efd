/*
 * Holds the cookie jar class layout, with save, persistence and change callbacks ahead of six
 * reserved slots. The SafeHandle here owns one zero-filled GLib copy of that layout, frees it
 * through GLib when released, and compares by pointer.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public partial struct CookieJarClassData
	{
		public GObject.Internal.ObjectClassData ParentClass;
		/// <summary>
		/// Delegate-typed fields are marshaled as Cdecl function pointers, and a zeroed structure
		/// leaves all three null.
		/// </summary>
		public SaveCallback Save;
		public IsPersistentCallback IsPersistent;
		public ChangedCallback Changed;
		public PaddingInlineArray Padding;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void SaveCallback(IntPtr jar);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate bool IsPersistentCallback(IntPtr jar);

		/// <summary>
		/// Both cookies arrive as CookieHandle values rather than raw pointers, unlike the jar
		/// argument.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void ChangedCallback(IntPtr jar, Soup.Internal.CookieHandle oldCookie, Soup.Internal.CookieHandle newCookie);

		[System.Runtime.CompilerServices.InlineArray(6)]
		public struct PaddingInlineArray
		{
			private IntPtr _element0;
		}
	}

	/// <summary>
	/// Handle to one CookieJarClass structure; compared by address.
	/// </summary>
	public abstract class CookieJarClassHandle : SafeHandle
	{
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		/// <summary>
		/// Passes a zero pointer to the base, so the handle stays invalid until SetHandle runs.
		/// </summary>
		protected CookieJarClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}

		public bool Equals(CookieJarClassHandle? other) => other is not null && handle.Equals(other.handle);

		public override bool Equals(object? obj) => obj is CookieJarClassHandle other && Equals(other);

		public override int GetHashCode() => handle.GetHashCode();
	}

	public class CookieJarClassOwnedHandle : CookieJarClassHandle
	{
		public CookieJarClassOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// A zeroed structure in fresh GLib memory, freed with the handle.
		/// </summary>
		public static CookieJarClassOwnedHandle Create()
		{
			var ptr = GLib.Functions.Malloc((UIntPtr) Marshal.SizeOf<CookieJarClassData>());
			Marshal.StructureToPtr<CookieJarClassData>(default, ptr, false);
			return new CookieJarClassOwnedHandle(ptr);
		}

		/// <summary>
		/// Frees with GLib's free, the counterpart of the GLib malloc in Create.
		/// </summary>
		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
