/*
 * Lays out the cache class structure, whose one callback reports a message's cacheability.
 * GLib-allocated copies of it are wrapped in a SafeHandle that frees them through GLib on release.
 * Equality and hashing use the pointer value.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public partial struct CacheClassData
	{
		public GObject.Internal.ObjectClassData ParentClass;
		public GetCacheabilityCallback GetCacheability;
		public PaddingInlineArray Padding;

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate Soup.Cacheability GetCacheabilityCallback(IntPtr cache, IntPtr msg);

		/// <summary>
		/// Only four reserved pointer slots here, so the structure's size differs from the classes
		/// padded with six.
		/// </summary>
		[System.Runtime.CompilerServices.InlineArray(4)]
		public struct PaddingInlineArray
		{
			private IntPtr _element0;
		}
	}

	/// <summary>
	/// Handle to one CacheClass structure; compared by address.
	/// </summary>
	public abstract class CacheClassHandle : SafeHandle
	{
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected CacheClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}

		public bool Equals(CacheClassHandle? other) => other is not null && handle.Equals(other.handle);

		public override bool Equals(object? obj) => obj is CacheClassHandle other && Equals(other);

		public override int GetHashCode() => handle.GetHashCode();
	}

	public class CacheClassOwnedHandle : CacheClassHandle
	{
		public CacheClassOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// A zeroed structure in fresh GLib memory, freed with the handle.
		/// </summary>
		public static CacheClassOwnedHandle Create()
		{
			// The size comes from the marshaled layout, so adding a field to CacheClassData
			// changes the allocation.
			var ptr = GLib.Functions.Malloc((UIntPtr) Marshal.SizeOf<CacheClassData>());
			Marshal.StructureToPtr<CacheClassData>(default, ptr, false);
			return new CacheClassOwnedHandle(ptr);
		}

		protected override bool ReleaseHandle()
		{
			// Returning true tells SafeHandle the release succeeded.
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
