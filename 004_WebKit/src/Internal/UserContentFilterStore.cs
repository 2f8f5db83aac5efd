/*
 * Declares the native entry points of a WebKit content-filter store and the handle types that
 * carry its class structure and instances between managed and native code. Store operations follow
 * the GIO asynchronous pattern. A start call takes a cancellable, an AsyncReadyCallback and user
 * data. The matching Finish call, given the same store and the result pointer passed to that
 * callback, yields the value or an out error handle. Class-structure handles come in owned forms,
 * which free their memory with GLib, and unowned forms, which never do; array handles convert
 * between contiguous native structs and managed wrapper arrays.
 */
using System;
using System.Runtime.InteropServices;
using static GLib.AbiStructExtension;

#pragma warning disable CS1591, CS0612, CS0618


namespace WebKit.Internal {
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public partial class UserContentFilterStore
	{
		/// <summary>
		/// Returns the GType registered for the store, as a pointer-sized unsigned integer that
		/// GObject code uses to identify the type.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_filter_store_get_type", CallingConvention = CallingConvention.Cdecl)]
		public static extern nuint GetGType();

		/// <summary>
		/// Starts listing the identifiers of saved filters; completion arrives through the
		/// callback, after which FetchIdentifiersFinish must be called with the result pointer that
		/// callback received.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_filter_store_fetch_identifiers", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.24")]
		public static extern void FetchIdentifiers(IntPtr store, IntPtr cancellable, Gio.Internal.AsyncReadyCallback callback, IntPtr userData);

		/// <summary>
		/// The returned handle owns the null-terminated UTF-8 string array, so freeing it falls to
		/// that handle; unlike the other Finish calls here, there is no error out-parameter.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_filter_store_fetch_identifiers_finish", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.24")]
		public static extern GLib.Internal.Utf8StringArrayNullTerminatedOwnedHandle FetchIdentifiersFinish(IntPtr store, IntPtr result);

		/// <summary>
		/// The string comes back as an unowned handle, so it stays owned by the native store and
		/// must not be freed from this side.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_filter_store_get_path", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.24")]
		public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetPath(IntPtr store);

		/// <summary>
		/// Starts loading the filter saved under the identifier; complete it with LoadFinish using
		/// the result pointer handed to the callback.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_filter_store_load", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.24")]
		public static extern void Load(IntPtr store, GLib.Internal.NonNullableUtf8StringHandle identifier, IntPtr cancellable, Gio.Internal.AsyncReadyCallback callback, IntPtr userData);

		/// <summary>
		/// Failure is reported through the out error handle; the filter comes back as an owned
		/// handle, so it holds the reference it receives.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_filter_store_load_finish", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.24")]
		public static extern UserContentFilterOwnedHandle LoadFinish(IntPtr store, IntPtr result, out GLib.Internal.ErrorOwnedHandle error);

		[DllImport("WebKit", EntryPoint = "webkit_user_content_filter_store_remove", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.24")]
		public static extern void Remove(IntPtr store, GLib.Internal.NonNullableUtf8StringHandle identifier, IntPtr cancellable, Gio.Internal.AsyncReadyCallback callback, IntPtr userData);

		/// <summary>
		/// Returns the native success flag; when it is false, the out error handle carries the
		/// reason.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_filter_store_remove_finish", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.24")]
		public static extern bool RemoveFinish(IntPtr store, IntPtr result, out GLib.Internal.ErrorOwnedHandle error);

		/// <summary>
		/// Saves the source, given as a GLib bytes handle, under the identifier; finish with
		/// SaveFinish to obtain the resulting filter handle or an error.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_filter_store_save", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.24")]
		public static extern void Save(IntPtr store, GLib.Internal.NonNullableUtf8StringHandle identifier, GLib.Internal.BytesHandle source, IntPtr cancellable, Gio.Internal.AsyncReadyCallback callback, IntPtr userData);

		[DllImport("WebKit", EntryPoint = "webkit_user_content_filter_store_save_finish", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.24")]
		public static extern UserContentFilterOwnedHandle SaveFinish(IntPtr store, IntPtr result, out GLib.Internal.ErrorOwnedHandle error);

		/// <summary>
		/// Same flow as Save, but the source is a file object passed as a raw pointer; finish with
		/// SaveFromFileFinish.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_filter_store_save_from_file", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.24")]
		public static extern void SaveFromFile(IntPtr store, GLib.Internal.NonNullableUtf8StringHandle identifier, IntPtr file, IntPtr cancellable, Gio.Internal.AsyncReadyCallback callback, IntPtr userData);

		[DllImport("WebKit", EntryPoint = "webkit_user_content_filter_store_save_from_file_finish", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.24")]
		public static extern UserContentFilterOwnedHandle SaveFromFileFinish(IntPtr store, IntPtr result, out GLib.Internal.ErrorOwnedHandle error);

		/// <summary>
		/// Creates a store for the given storage path and returns a raw instance pointer that is
		/// not wrapped in any handle here.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_filter_store_new", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.24")]
		public static extern IntPtr New(GLib.Internal.NonNullableUtf8StringHandle storagePath);

	}

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public partial class UserContentFilterStoreClass
	{
	}

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public abstract partial class UserContentFilterStoreClassHandle : SafeHandle
	{
		/// <summary>
		/// A zero pointer counts as invalid, which is also the state every handle starts in because
		/// the constructor passes IntPtr.Zero to SafeHandle.
		/// </summary>
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected UserContentFilterStoreClassHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle) { }

		/// <summary>
		/// Copies the whole class structure at the handle into a managed value and returns only its
		/// ParentClass field; the guard throws for a closed or zero handle so no read happens from
		/// a null or released pointer.
		/// </summary>
		public GObject.Internal.ObjectClassData GetParentClass()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException("Handle is closed or invalid");

			var vals = Marshal.PtrToStructure<WebKit.Internal.UserContentFilterStoreClassData>(handle);
			return vals.ParentClass;
		}

		/// <summary>
		/// Equality is by native address, so two distinct handle objects, even one owned and one
		/// unowned, are equal when they wrap the same pointer, while a Copy made with Memdup2 gets
		/// a new address and compares unequal.
		/// </summary>
		public bool Equals (UserContentFilterStoreClassHandle other)
		{
			if (other is null)
				return false;

			if (ReferenceEquals(this, other))
				return true;

			return this.handle.Equals(other.handle);
		}

		/// <summary>
		/// Any other class handle goes to the typed overload; for null or an unrelated type, the
		/// result is false unless obj is this very instance.
		/// </summary>
		public override bool Equals (object? obj)
		{
			if (!ReferenceEquals(this, obj) && obj is UserContentFilterStoreClassHandle other)
				return this.Equals(other);

			return ReferenceEquals(this, obj);
		}

		/// <summary>
		/// Hashes the pointer so that handles equal by address land in the same bucket.
		/// </summary>
		public override int GetHashCode() => this.handle.GetHashCode();
	}

	public partial class UserContentFilterStoreClassUnownedHandle : UserContentFilterStoreClassHandle
	{
		private static UserContentFilterStoreClassUnownedHandle nullHandle = null;
		/// <summary>
		/// Created on first access and reused afterwards; it wraps the zero pointer, so IsInvalid
		/// is true for it.
		/// </summary>
		public static UserContentFilterStoreClassUnownedHandle NullHandle => nullHandle ?? (nullHandle = new UserContentFilterStoreClassUnownedHandle());

		internal UserContentFilterStoreClassUnownedHandle () : base (false) { }
		public UserContentFilterStoreClassUnownedHandle (IntPtr ptr) : base (false) => SetHandle (ptr);

		/// <summary>
		/// Duplicates exactly Marshal.SizeOf of the data struct bytes into new GLib memory and
		/// wraps that block in an owned handle, so the copy is freed independently of the memory
		/// this handle points at.
		/// </summary>
		public UserContentFilterStoreClassOwnedHandle Copy() {
			var structSize = Marshal.SizeOf<UserContentFilterStoreClassData>();
			var copiedHandle = GLib.Functions.Memdup2(this.handle, (nuint) structSize);
			return new UserContentFilterStoreClassOwnedHandle(copiedHandle);
		}

		/// <summary>
		/// This handle is built with ownsHandle false, so SafeHandle does not call this during
		/// disposal; the exception marks that the memory belongs to someone else.
		/// </summary>
		protected override bool ReleaseHandle () => throw new Exception ("UnownedHandle must not be freed");
	}

	public partial class UserContentFilterStoreClassOwnedHandle : UserContentFilterStoreClassHandle
	{
		internal UserContentFilterStoreClassOwnedHandle () : base (true) { }
		public UserContentFilterStoreClassOwnedHandle (IntPtr ptr) : base (true) => SetHandle (ptr);

		/// <summary>
		/// Allocates one structure with GLib and writes a default-valued data struct into it;
		/// fDeleteOld is false because the fresh block holds nothing to release.
		/// </summary>
		public static UserContentFilterStoreClassOwnedHandle Create () {
			var structSize = Marshal.SizeOf<UserContentFilterStoreClassData>();
			var handle = GLib.Functions.Malloc ((nuint) structSize);
			Marshal.StructureToPtr(new UserContentFilterStoreClassData(), handle, false);
			return new UserContentFilterStoreClassOwnedHandle (handle);
		}

		/// <summary>
		/// Writes a copy of this structure into caller-supplied memory, without releasing anything
		/// already at the destination.
		/// </summary>
		public void CopyTo (IntPtr ptr) {
			var val = Marshal.PtrToStructure<UserContentFilterStoreClassData>(handle);
			Marshal.StructureToPtr(val, ptr, false);
		}

		/// <summary>
		/// Duplicates the bytes as Copy does, but returns them under an unowned handle, so
		/// disposing the result does not free the duplicated block.
		/// </summary>
		public UserContentFilterStoreClassUnownedHandle UnownedCopy() 
			{
				var structSize = Marshal.SizeOf<UserContentFilterStoreClassData>();
				var copiedHandle = GLib.Functions.Memdup2(this.handle, (nuint) structSize);
				return new UserContentFilterStoreClassUnownedHandle(copiedHandle);
			}

		/// <summary>
		/// Frees the block with GLib's free, which pairs with the Malloc in Create and the Memdup2
		/// in Copy.
		/// </summary>
		protected override bool ReleaseHandle () {
			GLib.Functions.Free (handle);
			return true;
		}
	}

	public abstract partial class UserContentFilterStoreClassArrayHandle : SafeHandle
	{
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected UserContentFilterStoreClassArrayHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle) { }
	}

	public partial class UserContentFilterStoreClassArrayUnownedHandle : UserContentFilterStoreClassArrayHandle
	{
		private static UserContentFilterStoreClassArrayUnownedHandle nullHandle = null;
		public static UserContentFilterStoreClassArrayUnownedHandle NullHandle => nullHandle ?? (nullHandle = new UserContentFilterStoreClassArrayUnownedHandle());

		int length;

		internal UserContentFilterStoreClassArrayUnownedHandle () : base (false) { }
		public UserContentFilterStoreClassArrayUnownedHandle (IntPtr ptr, int length) : base (false) {
			this.length = length;
			SetHandle (ptr);
		}

		/// <summary>
		/// Same conversion as ToNullableArray, but throws InvalidOperationException instead of
		/// returning null for a zero pointer.
		/// </summary>
		public WebKit.UserContentFilterStoreClass[] ToArray(int length) => ToNullableArray(length) ?? throw new InvalidOperationException("Handle is invalid");

		/// <summary>
		/// Returns null for a zero pointer; otherwise treats the pointer as length structs laid
		/// back to back. With struct size S and length 3, reads happen at offsets 0, S and 2S, and
		/// a length of 0 yields an empty array.
		/// </summary>
		public WebKit.UserContentFilterStoreClass[]? ToNullableArray(int length) {
			if (IsInvalid)
				return null;

			var managedArray = new WebKit.UserContentFilterStoreClass[length];
			var currentHandle = handle;

			for (int i = 0; i < length; i++)
			{

				// Copying each struct into its own owned block lets the managed elements outlive
				// the native array they were read from.
				var ownedHandle = new UserContentFilterStoreClassUnownedHandle(currentHandle).Copy();
				managedArray[i] = new WebKit.UserContentFilterStoreClass(ownedHandle);
				var structSize = Marshal.SizeOf<UserContentFilterStoreClassData>();
				currentHandle += structSize;
			}

			return managedArray;
		}

		protected override bool ReleaseHandle () => throw new Exception ("UnownedHandle must not be freed");
	}

	public partial class UserContentFilterStoreClassArrayOwnedHandle : UserContentFilterStoreClassArrayHandle
	{
		UserContentFilterStoreClassArrayOwnedHandle (IntPtr ptr) : base (true) => SetHandle (ptr);

		/// <summary>
		/// Allocates data.Length structs in one GLib block and copies each element's native
		/// structure into consecutive slots; for example, two elements of size S fill bytes 0 to
		/// S-1 and S to 2S-1.
		/// </summary>
		public static UserContentFilterStoreClassArrayOwnedHandle Create (WebKit.UserContentFilterStoreClass[] data)
		{
			var structSize = Marshal.SizeOf<UserContentFilterStoreClassData>();
			var handle = GLib.Functions.MallocN ((nuint) data.Length, (nuint) structSize);
			
			unsafe
			{
				var ptr = (UserContentFilterStoreClassData*) handle;
				for (var i = 0; i < data.Length; i++)
				{
					// The bytes are copied rather than referenced, so the new block shares no
					// memory with the elements' own structures.
					var valHandlePtr = (UserContentFilterStoreClassData*)data[i].Handle.DangerousGetHandle();
					Buffer.MemoryCopy(valHandlePtr, ptr, structSize, structSize);
					// Incrementing the typed pointer advances by one whole struct, not by one
					// byte.
					ptr++;
				}
			}

			return new UserContentFilterStoreClassArrayOwnedHandle (handle);
		}

		/// <summary>
		/// Frees the single contiguous block that Create allocated.
		/// </summary>
		protected override bool ReleaseHandle () {
			GLib.Functions.Free (handle);
			return true;
		}
	}

	public partial class UserContentFilterStoreHandle : GObject.Internal.ObjectHandle
	{
		/// <summary>
		/// Wraps an existing store instance pointer by passing it to the GObject handle base type.
		/// </summary>
		public UserContentFilterStoreHandle(IntPtr handle) : base (handle) { }
	}
}
