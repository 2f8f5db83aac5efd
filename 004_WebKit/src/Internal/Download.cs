/*
 * Declares P/Invoke entry points into the native WebKit library for download objects, each taking
 * the object's raw pointer, next to SafeHandle wrappers for the DownloadClassData class struct.
 * Unowned class-struct handles wrap memory kept alive elsewhere and refuse release, while owned
 * ones hold GLib-allocated copies and free them with GLib Free. Handles compare by native address.
 * The array handles move class structs between a contiguous native run and managed DownloadClass
 * objects, copying each element on the way.
 */
namespace WebKit.Internal {
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.Versioning;

	/// <summary>
	/// The platform attributes let the platform-compatibility analyzer flag calls made on macOS or
	/// Windows; some entry points also carry a Version attribute.
	/// </summary>
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class Download {
		[DllImport("WebKit", EntryPoint = "webkit_download_get_type")]
		public static extern nuint GetGType();

		[DllImport("WebKit", EntryPoint = "webkit_download_cancel")]
		public static extern void Cancel(nint download);

		[DllImport("WebKit", EntryPoint = "webkit_download_get_allow_overwrite")]
		[Version("2.6")]
		public static extern bool GetAllowOverwrite(nint download);

		/// <summary>
		/// The string comes back in an unowned handle that allows null, so the caller must not free
		/// it and cannot assume a destination is set.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_download_get_destination")]
		public static extern GLib.Internal.NullableUtf8StringUnownedHandle GetDestination(nint download);

		[DllImport("WebKit", EntryPoint = "webkit_download_get_elapsed_time")]
		public static extern double GetElapsedTime(nint download);

		[DllImport("WebKit", EntryPoint = "webkit_download_get_estimated_progress")]
		public static extern double GetEstimatedProgress(nint download);

		[DllImport("WebKit", EntryPoint = "webkit_download_get_received_data_length")]
		public static extern ulong GetReceivedDataLength(nint download);

		/// <summary>
		/// Returned as a bare IntPtr with no ownership wrapper; the caller decides how to wrap and
		/// reference the object, as with the response and web view below.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_download_get_request")]
		public static extern IntPtr GetRequest(nint download);

		[DllImport("WebKit", EntryPoint = "webkit_download_get_response")]
		public static extern IntPtr GetResponse(nint download);

		[DllImport("WebKit", EntryPoint = "webkit_download_get_web_view")]
		public static extern IntPtr GetWebView(nint download);

		[DllImport("WebKit", EntryPoint = "webkit_download_set_allow_overwrite")]
		[Version("2.6")]
		public static extern void SetAllowOverwrite(nint download, bool allowed);

		/// <summary>
		/// Takes a non-nullable UTF-8 string handle, unlike the nullable handle GetDestination
		/// returns.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_download_set_destination")]
		public static extern void SetDestination(nint download, GLib.Internal.NonNullableUtf8StringHandle destination);
	}

	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class DownloadClass { }

	#region Owned

	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public abstract class DownloadClassHandle : SafeHandle {
		public sealed override bool IsInvalid =>
			handle == IntPtr.Zero;

		protected DownloadClassHandle(bool ownsHandle)
			: base(IntPtr.Zero, ownsHandle) { }

		/// <summary>
		/// Reads the whole DownloadClassData at the pointer and returns its ParentClass field by
		/// value, so later edits to the native memory are not reflected in the result. A closed or
		/// zero handle, including NullHandle, throws first.
		/// </summary>
		public GObject.Internal.ObjectClassData GetParentClass() {
			if (IsClosed || IsInvalid) {
				throw new InvalidOperationException("Handle is closed or invalid");
			}
			return Marshal.PtrToStructure<DownloadClassData>(this.handle).ParentClass;
		}

		#region Equality

		/// <summary>
		/// Equality is by native address: two handle objects wrapping the same pointer are equal
		/// even if one is owned and the other unowned.
		/// </summary>
		public bool Equals(DownloadClassHandle? other) {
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
			return obj is DownloadClassHandle other && Equals(other);
		}

		/// <summary>
		/// Hashes the pointer alone, in line with Equals, so equal handles produce equal hashes.
		/// </summary>
		public override int GetHashCode() {
			return this.handle.GetHashCode();
		}

		#endregion
	}

	public class DownloadClassUnownedHandle : DownloadClassHandle {
		/// <summary>
		/// Shared zero-pointer instance built on the first access to NullHandle; being unowned,
		/// disposing it frees nothing.
		/// </summary>
		private static DownloadClassUnownedHandle nullHandle;

		public static new DownloadClassUnownedHandle NullHandle
			=> nullHandle ??= new();

		internal DownloadClassUnownedHandle()
			: base(false) { }

		public DownloadClassUnownedHandle(nint ptr)
			: base(false) {
			SetHandle(ptr);
		}

		/// <summary>
		/// Copies one DownloadClassData worth of bytes with Memdup2 and hands the duplicate to an
		/// owned handle that frees it later.
		/// </summary>
		public DownloadClassOwnedHandle Copy() {
			int size = Marshal.SizeOf<DownloadClassData>();
			return new(GLib.Functions.Memdup2(this.handle, (nuint) size));
		}

		/// <summary>
		/// Not reached on disposal because ownsHandle is false; the exception stops any explicit
		/// attempt to free borrowed memory.
		/// </summary>
		protected override bool ReleaseHandle() {
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	public class DownloadClassOwnedHandle : DownloadClassHandle {
		internal DownloadClassOwnedHandle()
			: base(true) { }

		public DownloadClassOwnedHandle(nint ptr)
			: base(true) {
			SetHandle(ptr);
		}

		/// <summary>
		/// Writes a default-valued struct into a new GLib block sized by Marshal.SizeOf, so the
		/// owned handle starts with a fully written layout.
		/// </summary>
		public static DownloadClassOwnedHandle Create() {
			var data = new DownloadClassData();
			var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf(data));
			Marshal.StructureToPtr(data, ptr, false);
			return new(ptr);
		}

		/// <summary>
		/// ptr must have room for Marshal.SizeOf bytes; because fDeleteOld is false, whatever was
		/// there is overwritten without being freed.
		/// </summary>
		public void CopyTo(nint ptr) {
			var data = Marshal.PtrToStructure<DownloadClassData>(this.handle);
			Marshal.StructureToPtr(data, ptr, false);
		}

		/// <summary>
		/// Duplicates the struct bytes like Copy does, but wraps the duplicate in an unowned
		/// handle, so disposing it does not free that memory.
		/// </summary>
		public DownloadClassUnownedHandle UnownedCopy() {
			int size = Marshal.SizeOf<DownloadClassData>();
			return new(GLib.Functions.Memdup2(this.handle, (nuint) size));
		}

		protected override bool ReleaseHandle() {
			GLib.Functions.Free(this.handle);
			return true;
		}
	}

	#endregion

	#region Array

	public abstract class DownloadClassArrayHandle : SafeHandle {
		public sealed override bool IsInvalid =>
			handle == IntPtr.Zero;

		protected DownloadClassArrayHandle(bool ownsHandle)
			: base(IntPtr.Zero, ownsHandle) { }
	}

	public class DownloadClassArrayUnownedHandle : DownloadClassArrayHandle {
		private static DownloadClassArrayUnownedHandle nullHandle;

		private int length;

		public static new DownloadClassArrayUnownedHandle NullHandle
			=> nullHandle ??= new();

		internal DownloadClassArrayUnownedHandle()
			: base(false) { }

		public DownloadClassArrayUnownedHandle(nint ptr, int length)
			: base(false) {
			this.length = length;
			SetHandle(ptr);
		}

		public WebKit.DownloadClass[] ToArray(int length)
			=> ToNullableArray(length) ?? throw new InvalidOperationException("Handle is invalid");

		/// <summary>
		/// Returns null for a zero pointer. Otherwise it reads length consecutive structs,
		/// advancing by Marshal.SizeOf each step, and copies each into its own owned DownloadClass.
		/// A length of 0 yields an empty array without reading memory.
		/// </summary>
		public WebKit.DownloadClass[]? ToNullableArray(int length) {
			if (IsInvalid) {
				return null;
			}

			var array = new WebKit.DownloadClass[length];
			nint item = this.handle;
			for (var i = 0; i < length; i++) {
				var ownedItem = new DownloadClassUnownedHandle(item).Copy();
				array[i] = new WebKit.DownloadClass(ownedItem);
				item += Marshal.SizeOf<DownloadClassData>();
			}
			return array;
		}

		protected override bool ReleaseHandle() {
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	public class DownloadClassArrayOwnedHandle : DownloadClassArrayHandle {
		private DownloadClassArrayOwnedHandle(nint ptr)
			: base(true) {
			SetHandle(ptr);
		}

		/// <summary>
		/// Sizes one MallocN block for data.Length structs and byte-copies each item's native
		/// struct into consecutive slots; with 2 items of size S, the second copy lands at offset
		/// S.
		/// </summary>
		public static unsafe DownloadClassArrayOwnedHandle Create(WebKit.DownloadClass[] data) {
			int itemSize = Marshal.SizeOf<DownloadClassData>();
			var array = (DownloadClassData*) GLib.Functions.MallocN((nuint) data.Length, (nuint) itemSize);
			var itemPtr = array;

			for (var i = 0; i < data.Length; i++) {
				var item = (DownloadClassData*) data[i].Handle.DangerousGetHandle();
				System.Buffer.MemoryCopy(item, itemPtr, itemSize, itemSize);
				itemPtr++;
			}
			return new((nint) array);
		}

		/// <summary>
		/// Frees the single block that MallocN returned.
		/// </summary>
		protected override bool ReleaseHandle() {
			GLib.Functions.Free(this.handle);
			return true;
		}
	}

	#endregion
}
