/*
 * Declares the type lookup for a WebKit user media permission request and the handle types that
 * move its class structure between native and managed memory. GetGType is the only native function
 * bound here. The class handles read the struct's ParentClass member and compare by native
 * address. Owned variants allocate with GLib and free on release, while unowned variants never
 * free. Array handles either copy a contiguous native array element by element into managed
 * wrappers, or pack the wrappers' structures into one new GLib block.
 */
using System;
using System.Runtime.InteropServices;
using static GLib.AbiStructExtension;

#pragma warning disable CS1591, CS0612, CS0618


namespace WebKit.Internal {
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public partial class UserMediaPermissionRequest
	{
		/// <summary>
		/// Gives the GType of the request class as a pointer-sized value.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_media_permission_request_get_type", CallingConvention = CallingConvention.Cdecl)]
		public static extern nuint GetGType();

	}

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public partial class UserMediaPermissionRequestClass
	{
	}

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public abstract partial class UserMediaPermissionRequestClassHandle : SafeHandle
	{
		/// <summary>
		/// A zero pointer marks the handle invalid, which is the initial state before SetHandle.
		/// </summary>
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected UserMediaPermissionRequestClassHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle) { }

		/// <summary>
		/// Throws before reading if the handle is closed or zero; otherwise it copies the whole
		/// class struct and returns its ParentClass.
		/// </summary>
		public GObject.Internal.ObjectClassData GetParentClass()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException("Handle is closed or invalid");

			var vals = Marshal.PtrToStructure<WebKit.Internal.UserMediaPermissionRequestClassData>(handle);
			return vals.ParentClass;
		}

		/// <summary>
		/// Matches by the wrapped address; a null other is never equal.
		/// </summary>
		public bool Equals (UserMediaPermissionRequestClassHandle other)
		{
			if (other is null)
				return false;

			if (ReferenceEquals(this, other))
				return true;

			return this.handle.Equals(other.handle);
		}

		/// <summary>
		/// Other class-handle instances are compared by address; everything else equals only
		/// itself.
		/// </summary>
		public override bool Equals (object? obj)
		{
			if (!ReferenceEquals(this, obj) && obj is UserMediaPermissionRequestClassHandle other)
				return this.Equals(other);

			return ReferenceEquals(this, obj);
		}

		/// <summary>
		/// The hash follows the pointer so that it stays consistent with Equals.
		/// </summary>
		public override int GetHashCode() => this.handle.GetHashCode();
	}

	public partial class UserMediaPermissionRequestClassUnownedHandle : UserMediaPermissionRequestClassHandle
	{
		private static UserMediaPermissionRequestClassUnownedHandle nullHandle = null;
		/// <summary>
		/// NullHandle builds one zero-pointer instance on first use and keeps returning it.
		/// </summary>
		public static UserMediaPermissionRequestClassUnownedHandle NullHandle => nullHandle ?? (nullHandle = new UserMediaPermissionRequestClassUnownedHandle());

		internal UserMediaPermissionRequestClassUnownedHandle () : base (false) { }
		public UserMediaPermissionRequestClassUnownedHandle (IntPtr ptr) : base (false) => SetHandle (ptr);

		/// <summary>
		/// Duplicates the struct's bytes into GLib memory that the returned handle owns and frees.
		/// </summary>
		public UserMediaPermissionRequestClassOwnedHandle Copy() {
			var structSize = Marshal.SizeOf<UserMediaPermissionRequestClassData>();
			var copiedHandle = GLib.Functions.Memdup2(this.handle, (nuint) structSize);
			return new UserMediaPermissionRequestClassOwnedHandle(copiedHandle);
		}

		/// <summary>
		/// Not called during disposal, because this handle does not own its pointer.
		/// </summary>
		protected override bool ReleaseHandle () => throw new Exception ("UnownedHandle must not be freed");
	}

	public partial class UserMediaPermissionRequestClassOwnedHandle : UserMediaPermissionRequestClassHandle
	{
		internal UserMediaPermissionRequestClassOwnedHandle () : base (true) { }
		public UserMediaPermissionRequestClassOwnedHandle (IntPtr ptr) : base (true) => SetHandle (ptr);

		/// <summary>
		/// Allocates one struct and writes default field values into it before wrapping it as
		/// owned.
		/// </summary>
		public static UserMediaPermissionRequestClassOwnedHandle Create () {
			var structSize = Marshal.SizeOf<UserMediaPermissionRequestClassData>();
			var handle = GLib.Functions.Malloc ((nuint) structSize);
			Marshal.StructureToPtr(new UserMediaPermissionRequestClassData(), handle, false);
			return new UserMediaPermissionRequestClassOwnedHandle (handle);
		}

		public void CopyTo (IntPtr ptr) {
			var val = Marshal.PtrToStructure<UserMediaPermissionRequestClassData>(handle);
			Marshal.StructureToPtr(val, ptr, false);
		}

		/// <summary>
		/// The duplicated memory is wrapped as unowned, so releasing it is left to whoever holds
		/// the pointer.
		/// </summary>
		public UserMediaPermissionRequestClassUnownedHandle UnownedCopy() 
			{
				var structSize = Marshal.SizeOf<UserMediaPermissionRequestClassData>();
				var copiedHandle = GLib.Functions.Memdup2(this.handle, (nuint) structSize);
				return new UserMediaPermissionRequestClassUnownedHandle(copiedHandle);
			}

		protected override bool ReleaseHandle () {
			GLib.Functions.Free (handle);
			return true;
		}
	}

	public abstract partial class UserMediaPermissionRequestClassArrayHandle : SafeHandle
	{
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected UserMediaPermissionRequestClassArrayHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle) { }
	}

	public partial class UserMediaPermissionRequestClassArrayUnownedHandle : UserMediaPermissionRequestClassArrayHandle
	{
		private static UserMediaPermissionRequestClassArrayUnownedHandle nullHandle = null;
		public static UserMediaPermissionRequestClassArrayUnownedHandle NullHandle => nullHandle ?? (nullHandle = new UserMediaPermissionRequestClassArrayUnownedHandle());

		int length;

		internal UserMediaPermissionRequestClassArrayUnownedHandle () : base (false) { }
		public UserMediaPermissionRequestClassArrayUnownedHandle (IntPtr ptr, int length) : base (false) {
			this.length = length;
			SetHandle (ptr);
		}

		public WebKit.UserMediaPermissionRequestClass[] ToArray(int length) => ToNullableArray(length) ?? throw new InvalidOperationException("Handle is invalid");

		/// <summary>
		/// Returns null on a zero pointer; otherwise it copies length consecutive structs, reading
		/// element i at handle plus i times the struct size, into separately owned blocks.
		/// </summary>
		public WebKit.UserMediaPermissionRequestClass[]? ToNullableArray(int length) {
			if (IsInvalid)
				return null;

			var managedArray = new WebKit.UserMediaPermissionRequestClass[length];
			var currentHandle = handle;

			for (int i = 0; i < length; i++)
			{

				var ownedHandle = new UserMediaPermissionRequestClassUnownedHandle(currentHandle).Copy();
				managedArray[i] = new WebKit.UserMediaPermissionRequestClass(ownedHandle);
				var structSize = Marshal.SizeOf<UserMediaPermissionRequestClassData>();
				currentHandle += structSize;
			}

			return managedArray;
		}

		protected override bool ReleaseHandle () => throw new Exception ("UnownedHandle must not be freed");
	}

	public partial class UserMediaPermissionRequestClassArrayOwnedHandle : UserMediaPermissionRequestClassArrayHandle
	{
		UserMediaPermissionRequestClassArrayOwnedHandle (IntPtr ptr) : base (true) => SetHandle (ptr);

		/// <summary>
		/// Packs each element's native structure into consecutive slots of one MallocN block sized
		/// data.Length times the struct size.
		/// </summary>
		public static UserMediaPermissionRequestClassArrayOwnedHandle Create (WebKit.UserMediaPermissionRequestClass[] data)
		{
			var structSize = Marshal.SizeOf<UserMediaPermissionRequestClassData>();
			var handle = GLib.Functions.MallocN ((nuint) data.Length, (nuint) structSize);
			
			unsafe
			{
				var ptr = (UserMediaPermissionRequestClassData*) handle;
				for (var i = 0; i < data.Length; i++)
				{
					var valHandlePtr = (UserMediaPermissionRequestClassData*)data[i].Handle.DangerousGetHandle();
					Buffer.MemoryCopy(valHandlePtr, ptr, structSize, structSize);
					ptr++;
				}
			}

			return new UserMediaPermissionRequestClassArrayOwnedHandle (handle);
		}

		/// <summary>
		/// Frees the packed block with GLib.
		/// </summary>
		protected override bool ReleaseHandle () {
			GLib.Functions.Free (handle);
			return true;
		}
	}

	public partial class UserMediaPermissionRequestHandle : GObject.Internal.ObjectHandle
	{
		/// <summary>
		/// Passes an existing request instance pointer to the GObject handle base.
		/// </summary>
		public UserMediaPermissionRequestHandle(IntPtr handle) : base (handle) { }
	}
}
