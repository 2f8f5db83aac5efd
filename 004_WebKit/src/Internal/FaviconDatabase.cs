/*
 * Binds native WebKit favicon-database calls through P/Invoke and wraps the
 * FaviconDatabaseClassData class struct in SafeHandles. Lookup is split into two calls. GetFavicon
 * starts the work and reports through a Gio AsyncReadyCallback. GetFaviconFinish must then be
 * called with the result pointer that callback receives, to get the outcome or an error. The
 * class-struct wrappers follow the owned and unowned split: owned memory is released by GLib Free,
 * and unowned memory is never freed here. The array wrappers copy structs element by element in
 * both directions.
 */
namespace WebKit.Internal {
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.Versioning;

	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class FaviconDatabase {
		[DllImport("WebKit", EntryPoint = "webkit_favicon_database_get_type")]
		public static extern nuint GetGType();

		[DllImport("WebKit", EntryPoint = "webkit_favicon_database_clear")]
		public static extern void Clear(nint database);

		/// <summary>
		/// The callback delegate must stay reachable until native code invokes it; userData is
		/// handed back to that callback, and cancellable is passed as a raw pointer.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_favicon_database_get_favicon")]
		public static extern void GetFavicon(nint database, GLib.Internal.NonNullableUtf8StringHandle pageUri, nint cancellable, Gio.Internal.AsyncReadyCallback callback, nint userData);

		/// <summary>
		/// Failure is reported through the owned error handle; the returned pointer is bare, with
		/// no ownership wrapper.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_favicon_database_get_favicon_finish")]
		public static extern IntPtr GetFaviconFinish(nint database, nint result, out GLib.Internal.ErrorOwnedHandle error);

		/// <summary>
		/// The URI comes back in an owned string handle, so the caller is responsible for releasing
		/// it.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_favicon_database_get_favicon_uri")]
		public static extern GLib.Internal.NonNullableUtf8StringOwnedHandle GetFaviconUri(nint database, GLib.Internal.NonNullableUtf8StringHandle pageUri);
	}

	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class FaviconDatabaseClass { }

	#region Owned

	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public abstract class FaviconDatabaseClassHandle : SafeHandle {
		public sealed override bool IsInvalid =>
			handle == IntPtr.Zero;

		protected FaviconDatabaseClassHandle(bool ownsHandle)
			: base(IntPtr.Zero, ownsHandle) { }

		/// <summary>
		/// A closed or zero handle throws; otherwise it marshals the full struct and returns only
		/// its ParentClass copy.
		/// </summary>
		public GObject.Internal.ObjectClassData GetParentClass() {
			if (IsClosed || IsInvalid) {
				throw new InvalidOperationException("Handle is closed or invalid");
			}
			return Marshal.PtrToStructure<FaviconDatabaseClassData>(this.handle).ParentClass;
		}

		#region Equality

		/// <summary>
		/// Compares native addresses, so distinct wrapper objects over one pointer are equal.
		/// </summary>
		public bool Equals(FaviconDatabaseClassHandle? other) {
			if (other is null) {
				return false;
			}
			if (ReferenceEquals(this, other)) {
				return true;
			}
			return this.handle.Equals(other.handle);
		}

		public override bool Equals(object? obj) {
			if (ReferenceEquals(this, obj)) {
				return true;
			}
			return obj is FaviconDatabaseClassHandle other && Equals(other);
		}

		/// <summary>
		/// Hashes only the pointer, in line with Equals.
		/// </summary>
		public override int GetHashCode() {
			return this.handle.GetHashCode();
		}

		#endregion
	}

	public class FaviconDatabaseClassUnownedHandle : FaviconDatabaseClassHandle {
		/// <summary>
		/// Lazily built zero-pointer instance shared by every NullHandle read.
		/// </summary>
		private static FaviconDatabaseClassUnownedHandle nullHandle;

		public static new FaviconDatabaseClassUnownedHandle NullHandle
			=> nullHandle ??= new();

		internal FaviconDatabaseClassUnownedHandle()
			: base(false) { }

		public FaviconDatabaseClassUnownedHandle(nint ptr)
			: base(false) {
			SetHandle(ptr);
		}

		/// <summary>
		/// Memdup2 duplicates one struct's marshaled size; the owned result frees only that
		/// duplicate.
		/// </summary>
		public FaviconDatabaseClassOwnedHandle Copy() {
			int size = Marshal.SizeOf<FaviconDatabaseClassData>();
			return new(GLib.Functions.Memdup2(this.handle, (nuint) size));
		}

		/// <summary>
		/// Not called on disposal since ownsHandle is false; an explicit request to free borrowed
		/// memory throws.
		/// </summary>
		protected override bool ReleaseHandle() {
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	public class FaviconDatabaseClassOwnedHandle : FaviconDatabaseClassHandle {
		internal FaviconDatabaseClassOwnedHandle()
			: base(true) { }

		public FaviconDatabaseClassOwnedHandle(nint ptr)
			: base(true) {
			SetHandle(ptr);
		}

		/// <summary>
		/// A default struct is marshaled into new Malloc'd memory; fDeleteOld is false because
		/// nothing was there before.
		/// </summary>
		public static FaviconDatabaseClassOwnedHandle Create() {
			var data = new FaviconDatabaseClassData();
			var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf(data));
			Marshal.StructureToPtr(data, ptr, false);
			return new(ptr);
		}

		/// <summary>
		/// Overwrites Marshal.SizeOf bytes at ptr without freeing their previous contents.
		/// </summary>
		public void CopyTo(nint ptr) {
			var data = Marshal.PtrToStructure<FaviconDatabaseClassData>(this.handle);
			Marshal.StructureToPtr(data, ptr, false);
		}

		/// <summary>
		/// The duplicate goes to an unowned handle, so disposing that handle does not release it.
		/// </summary>
		public FaviconDatabaseClassUnownedHandle UnownedCopy() {
			int size = Marshal.SizeOf<FaviconDatabaseClassData>();
			return new(GLib.Functions.Memdup2(this.handle, (nuint) size));
		}

		protected override bool ReleaseHandle() {
			GLib.Functions.Free(this.handle);
			return true;
		}
	}

	#endregion

	#region Array

	public abstract class FaviconDatabaseClassArrayHandle : SafeHandle {
		public sealed override bool IsInvalid =>
			handle == IntPtr.Zero;

		protected FaviconDatabaseClassArrayHandle(bool ownsHandle)
			: base(IntPtr.Zero, ownsHandle) { }
	}

	public class FaviconDatabaseClassArrayUnownedHandle : FaviconDatabaseClassArrayHandle {
		private static FaviconDatabaseClassArrayUnownedHandle nullHandle;

		private int length;

		public static new FaviconDatabaseClassArrayUnownedHandle NullHandle
			=> nullHandle ??= new();

		internal FaviconDatabaseClassArrayUnownedHandle()
			: base(false) { }

		public FaviconDatabaseClassArrayUnownedHandle(nint ptr, int length)
			: base(false) {
			this.length = length;
			SetHandle(ptr);
		}

		public WebKit.FaviconDatabaseClass[] ToArray(int length)
			=> ToNullableArray(length) ?? throw new InvalidOperationException("Handle is invalid");

		/// <summary>
		/// Null for a zero pointer. Otherwise, with struct size S and length 2, it copies the
		/// structs at handle and handle+S into separate owned FaviconDatabaseClass objects.
		/// </summary>
		public WebKit.FaviconDatabaseClass[]? ToNullableArray(int length) {
			if (IsInvalid) {
				return null;
			}

			var array = new WebKit.FaviconDatabaseClass[length];
			nint item = this.handle;
			for (var i = 0; i < length; i++) {
				var ownedItem = new FaviconDatabaseClassUnownedHandle(item).Copy();
				array[i] = new WebKit.FaviconDatabaseClass(ownedItem);
				item += Marshal.SizeOf<FaviconDatabaseClassData>();
			}
			return array;
		}

		protected override bool ReleaseHandle() {
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	public class FaviconDatabaseClassArrayOwnedHandle : FaviconDatabaseClassArrayHandle {
		private FaviconDatabaseClassArrayOwnedHandle(nint ptr)
			: base(true) {
			SetHandle(ptr);
		}

		/// <summary>
		/// One MallocN block of data.Length slots receives a byte copy of each item's native
		/// struct, in order.
		/// </summary>
		public static unsafe FaviconDatabaseClassArrayOwnedHandle Create(WebKit.FaviconDatabaseClass[] data) {
			int itemSize = Marshal.SizeOf<FaviconDatabaseClassData>();
			var array = (FaviconDatabaseClassData*) GLib.Functions.MallocN((nuint) data.Length, (nuint) itemSize);
			var itemPtr = array;

			for (var i = 0; i < data.Length; i++) {
				var item = (FaviconDatabaseClassData*) data[i].Handle.DangerousGetHandle();
				System.Buffer.MemoryCopy(item, itemPtr, itemSize, itemSize);
				itemPtr++;
			}
			return new((nint) array);
		}

		/// <summary>
		/// Frees the single MallocN block.
		/// </summary>
		protected override bool ReleaseHandle() {
			GLib.Functions.Free(this.handle);
			return true;
		}
	}

	#endregion
}
