/*
 * Keeps native DeviceInfoPermissionRequestClassData structs in SafeHandle wrappers that differ in
 * whether disposal frees the memory. Unowned wrappers point at memory kept alive elsewhere and
 * refuse to release it. Copy and UnownedCopy duplicate the struct bytes with GLib Memdup2, and
 * owned wrappers give their block back with GLib Free. The array wrappers work on a contiguous run
 * of these structs. The unowned one copies each element into its own owned handle before wrapping
 * it, and the owned one builds a fresh GLib block by byte-copying each managed item's struct.
 */
namespace WebKit.Internal {
	using System;
	using System.Runtime.InteropServices;

	#region Owned

	public class DeviceInfoPermissionRequestClassUnownedHandle : DeviceInfoPermissionRequestClassHandle {
		/// <summary>
		/// Built on the first read of NullHandle and then handed to every later caller; SetHandle
		/// is never called on it, so it wraps a zero pointer.
		/// </summary>
		private static DeviceInfoPermissionRequestClassUnownedHandle nullHandle;

		public static new DeviceInfoPermissionRequestClassUnownedHandle NullHandle
			=> nullHandle ??= new();

		internal DeviceInfoPermissionRequestClassUnownedHandle()
			: base(false) { }

		public DeviceInfoPermissionRequestClassUnownedHandle(nint ptr)
			: base(false) {
			SetHandle(ptr);
		}

		/// <summary>
		/// Duplicates exactly Marshal.SizeOf bytes, so the returned owned handle is independent of
		/// this memory and frees its duplicate when disposed.
		/// </summary>
		public DeviceInfoPermissionRequestClassOwnedHandle Copy() {
			int size = Marshal.SizeOf<DeviceInfoPermissionRequestClassData>();
			return new(GLib.Functions.Memdup2(this.handle, (nuint) size));
		}

		/// <summary>
		/// With ownsHandle false, SafeHandle disposal does not call this, so the throw fires only
		/// if something asks this handle to free memory it does not own.
		/// </summary>
		protected override bool ReleaseHandle() {
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	public class DeviceInfoPermissionRequestClassOwnedHandle : DeviceInfoPermissionRequestClassHandle {
		internal DeviceInfoPermissionRequestClassOwnedHandle()
			: base(true) { }

		public DeviceInfoPermissionRequestClassOwnedHandle(nint ptr)
			: base(true) {
			SetHandle(ptr);
		}

		/// <summary>
		/// Marshals a default-valued struct into freshly Malloc'd memory; fDeleteOld is false
		/// because the new block holds nothing to clean up.
		/// </summary>
		public static DeviceInfoPermissionRequestClassOwnedHandle Create() {
			var data = new DeviceInfoPermissionRequestClassData();
			var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf(data));
			Marshal.StructureToPtr(data, ptr, false);
			return new(ptr);
		}

		/// <summary>
		/// Reads the struct into managed form and writes it out at ptr, which must have room for
		/// Marshal.SizeOf bytes; the old contents there are overwritten without being freed.
		/// </summary>
		public void CopyTo(nint ptr) {
			var data = Marshal.PtrToStructure<DeviceInfoPermissionRequestClassData>(this.handle);
			Marshal.StructureToPtr(data, ptr, false);
		}

		public DeviceInfoPermissionRequestClassUnownedHandle UnownedCopy() {
			int size = Marshal.SizeOf<DeviceInfoPermissionRequestClassData>();
			return new(GLib.Functions.Memdup2(this.handle, (nuint) size));
		}

		protected override bool ReleaseHandle() {
			GLib.Functions.Free(this.handle);
			return true;
		}
	}

	#endregion

	#region Array

	public abstract class DeviceInfoPermissionRequestClassArrayHandle : SafeHandle {
		public sealed override bool IsInvalid =>
			handle == IntPtr.Zero;

		protected DeviceInfoPermissionRequestClassArrayHandle(bool ownsHandle)
			: base(IntPtr.Zero, ownsHandle) { }
	}

	public class DeviceInfoPermissionRequestClassArrayUnownedHandle : DeviceInfoPermissionRequestClassArrayHandle {
		private static DeviceInfoPermissionRequestClassArrayUnownedHandle nullHandle;

		private int length;

		public static new DeviceInfoPermissionRequestClassArrayUnownedHandle NullHandle
			=> nullHandle ??= new();

		internal DeviceInfoPermissionRequestClassArrayUnownedHandle()
			: base(false) { }

		public DeviceInfoPermissionRequestClassArrayUnownedHandle(nint ptr, int length)
			: base(false) {
			this.length = length;
			SetHandle(ptr);
		}

		public WebKit.DeviceInfoPermissionRequestClass[] ToArray(int length)
			=> ToNullableArray(length) ?? throw new InvalidOperationException("Handle is invalid");

		/// <summary>
		/// Walks length structs from the handle, stepping by the marshaled struct size: with size S
		/// and length 3 it reads at handle, handle+S and handle+2S. Each element is copied into its
		/// own owned handle, so the results stay valid after the native array goes away. The length
		/// argument bounds the walk, and a zero pointer yields null rather than an empty array.
		/// </summary>
		public WebKit.DeviceInfoPermissionRequestClass[]? ToNullableArray(int length) {
			if (IsInvalid) {
				return null;
			}

			var array = new WebKit.DeviceInfoPermissionRequestClass[length];
			nint item = this.handle;
			for (var i = 0; i < length; i++) {
				var ownedItem = new DeviceInfoPermissionRequestClassUnownedHandle(item).Copy();
				array[i] = new WebKit.DeviceInfoPermissionRequestClass(ownedItem);
				item += Marshal.SizeOf<DeviceInfoPermissionRequestClassData>();
			}
			return array;
		}

		protected override bool ReleaseHandle() {
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	public class DeviceInfoPermissionRequestClassArrayOwnedHandle : DeviceInfoPermissionRequestClassArrayHandle {
		private DeviceInfoPermissionRequestClassArrayOwnedHandle(nint ptr)
			: base(true) {
			SetHandle(ptr);
		}

		/// <summary>
		/// Allocates data.Length slots with GLib MallocN and copies each item's struct bytes from
		/// the memory its managed handle points at; the pointer increment moves one struct forward
		/// per item, and the source objects keep their own memory.
		/// </summary>
		public static unsafe DeviceInfoPermissionRequestClassArrayOwnedHandle Create(WebKit.DeviceInfoPermissionRequestClass[] data) {
			int itemSize = Marshal.SizeOf<DeviceInfoPermissionRequestClassData>();
			var array = (DeviceInfoPermissionRequestClassData*) GLib.Functions.MallocN((nuint) data.Length, (nuint) itemSize);
			var itemPtr = array;

			for (var i = 0; i < data.Length; i++) {
				var item = (DeviceInfoPermissionRequestClassData*) data[i].Handle.DangerousGetHandle();
				System.Buffer.MemoryCopy(item, itemPtr, itemSize, itemSize);
				itemPtr++;
			}
			return new((nint) array);
		}

		/// <summary>
		/// Frees the whole block in one call, matching the single MallocN that created it.
		/// </summary>
		protected override bool ReleaseHandle() {
			GLib.Functions.Free(this.handle);
			return true;
		}
	}

	#endregion
}
