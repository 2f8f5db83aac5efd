/*
 * Declares the native entry points of a WebKit user content manager, which collects content
 * filters, user scripts and style sheets and registers named script message handlers, plus the
 * handle types for its class structure and instances. Each method takes the manager as a raw
 * pointer first, while objects being added or removed go through their typed handles so the
 * marshaller supplies the native pointer. Register and unregister calls take a required handler
 * name and an optional world name, whose nullable string handle allows passing none.
 * Class-structure handles follow the owned and unowned split, and array handles move contiguous
 * structs to and from managed arrays.
 */
using System;
using System.Runtime.InteropServices;
using static GLib.AbiStructExtension;

#pragma warning disable CS1591, CS0612, CS0618


namespace WebKit.Internal {
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public partial class UserContentManager
	{
		/// <summary>
		/// Returns the GType that identifies the manager class to GObject.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_manager_get_type", CallingConvention = CallingConvention.Cdecl)]
		public static extern nuint GetGType();

		/// <summary>
		/// Passes the filter through its handle; it can later be removed singly with RemoveFilter
		/// or RemoveFilterById, or together with RemoveAllFilters.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_manager_add_filter", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.24")]
		public static extern void AddFilter(IntPtr manager, UserContentFilterHandle filter);

		[DllImport("WebKit", EntryPoint = "webkit_user_content_manager_add_script", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.6")]
		public static extern void AddScript(IntPtr manager, UserScriptHandle script);

		[DllImport("WebKit", EntryPoint = "webkit_user_content_manager_add_style_sheet", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.6")]
		public static extern void AddStyleSheet(IntPtr manager, UserStyleSheetHandle stylesheet);

		/// <summary>
		/// Returns the native boolean result of registering; the world name may be null because it
		/// is marshalled through a nullable string handle.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_manager_register_script_message_handler", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.40")]
		public static extern bool RegisterScriptMessageHandler(IntPtr manager, GLib.Internal.NonNullableUtf8StringHandle name, GLib.Internal.NullableUtf8StringHandle worldName);

		/// <summary>
		/// Takes the same arguments and returns the same kind of result as
		/// RegisterScriptMessageHandler, but calls the separate with-reply native entry point.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_manager_register_script_message_handler_with_reply", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.40")]
		public static extern bool RegisterScriptMessageHandlerWithReply(IntPtr manager, GLib.Internal.NonNullableUtf8StringHandle name, GLib.Internal.NullableUtf8StringHandle worldName);

		/// <summary>
		/// Clears every filter in one call, whereas RemoveFilter and RemoveFilterById each remove
		/// one.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_manager_remove_all_filters", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.24")]
		public static extern void RemoveAllFilters(IntPtr manager);

		[DllImport("WebKit", EntryPoint = "webkit_user_content_manager_remove_all_scripts", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.6")]
		public static extern void RemoveAllScripts(IntPtr manager);

		[DllImport("WebKit", EntryPoint = "webkit_user_content_manager_remove_all_style_sheets", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.6")]
		public static extern void RemoveAllStyleSheets(IntPtr manager);

		/// <summary>
		/// Takes the filter object itself; RemoveFilterById matches by the identifier string
		/// instead.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_manager_remove_filter", CallingConvention = CallingConvention.Cdecl)]
		public static extern void RemoveFilter(IntPtr manager, UserContentFilterHandle filter);

		[DllImport("WebKit", EntryPoint = "webkit_user_content_manager_remove_filter_by_id", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.26")]
		public static extern void RemoveFilterById(IntPtr manager, GLib.Internal.NonNullableUtf8StringHandle filterId);

		[DllImport("WebKit", EntryPoint = "webkit_user_content_manager_remove_script", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.32")]
		public static extern void RemoveScript(IntPtr manager, UserScriptHandle script);

		[DllImport("WebKit", EntryPoint = "webkit_user_content_manager_remove_style_sheet", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.32")]
		public static extern void RemoveStyleSheet(IntPtr manager, UserStyleSheetHandle stylesheet);

		/// <summary>
		/// Takes the same name and optional world name used when registering, and returns nothing.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_manager_unregister_script_message_handler", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.40")]
		public static extern void UnregisterScriptMessageHandler(IntPtr manager, GLib.Internal.NonNullableUtf8StringHandle name, GLib.Internal.NullableUtf8StringHandle worldName);

		/// <summary>
		/// Creates a manager and returns its raw instance pointer without wrapping it.
		/// </summary>
		[DllImport("WebKit", EntryPoint = "webkit_user_content_manager_new", CallingConvention = CallingConvention.Cdecl)]
		[Version ("2.6")]
		public static extern IntPtr New();

	}

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public partial class UserContentManagerClass
	{
	}

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public abstract partial class UserContentManagerClassHandle : SafeHandle
	{
		/// <summary>
		/// Zero means invalid, and each handle starts there because the base constructor receives
		/// IntPtr.Zero until SetHandle runs.
		/// </summary>
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected UserContentManagerClassHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle) { }

		/// <summary>
		/// Marshals the full class struct from native memory and returns only its ParentClass
		/// member; the guard throws for a closed or zero handle before any read.
		/// </summary>
		public GObject.Internal.ObjectClassData GetParentClass()
		{
			if (IsClosed || IsInvalid)
				throw new System.InvalidOperationException("Handle is closed or invalid");

			var vals = Marshal.PtrToStructure<WebKit.Internal.UserContentManagerClassData>(handle);
			return vals.ParentClass;
		}

		/// <summary>
		/// Compares by native address, so distinct handle objects over the same pointer match; a
		/// null argument gives false.
		/// </summary>
		public bool Equals (UserContentManagerClassHandle other)
		{
			if (other is null)
				return false;

			if (ReferenceEquals(this, other))
				return true;

			return this.handle.Equals(other.handle);
		}

		/// <summary>
		/// Routes class-handle arguments to the typed overload; any other object matches only when
		/// it is this instance.
		/// </summary>
		public override bool Equals (object? obj)
		{
			if (!ReferenceEquals(this, obj) && obj is UserContentManagerClassHandle other)
				return this.Equals(other);

			return ReferenceEquals(this, obj);
		}

		/// <summary>
		/// Uses the pointer's hash, which keeps it consistent with address-based Equals.
		/// </summary>
		public override int GetHashCode() => this.handle.GetHashCode();
	}

	public partial class UserContentManagerClassUnownedHandle : UserContentManagerClassHandle
	{
		private static UserContentManagerClassUnownedHandle nullHandle = null;
		/// <summary>
		/// A shared zero-pointer handle, created on the first read of NullHandle and returned from
		/// then on.
		/// </summary>
		public static UserContentManagerClassUnownedHandle NullHandle => nullHandle ?? (nullHandle = new UserContentManagerClassUnownedHandle());

		internal UserContentManagerClassUnownedHandle () : base (false) { }
		public UserContentManagerClassUnownedHandle (IntPtr ptr) : base (false) => SetHandle (ptr);

		/// <summary>
		/// Memdup2 copies Marshal.SizeOf of the data struct bytes into new GLib memory, and the
		/// owned wrapper frees that copy when it is released.
		/// </summary>
		public UserContentManagerClassOwnedHandle Copy() {
			var structSize = Marshal.SizeOf<UserContentManagerClassData>();
			var copiedHandle = GLib.Functions.Memdup2(this.handle, (nuint) structSize);
			return new UserContentManagerClassOwnedHandle(copiedHandle);
		}

		/// <summary>
		/// SafeHandle does not reach this during disposal because ownsHandle is false; the
		/// exception states that unowned memory is freed elsewhere.
		/// </summary>
		protected override bool ReleaseHandle () => throw new Exception ("UnownedHandle must not be freed");
	}

	public partial class UserContentManagerClassOwnedHandle : UserContentManagerClassHandle
	{
		internal UserContentManagerClassOwnedHandle () : base (true) { }
		public UserContentManagerClassOwnedHandle (IntPtr ptr) : base (true) => SetHandle (ptr);

		/// <summary>
		/// Writes new UserContentManagerClassData() into the fresh block, so its fields start at
		/// their defaults rather than whatever Malloc left there.
		/// </summary>
		public static UserContentManagerClassOwnedHandle Create () {
			var structSize = Marshal.SizeOf<UserContentManagerClassData>();
			var handle = GLib.Functions.Malloc ((nuint) structSize);
			Marshal.StructureToPtr(new UserContentManagerClassData(), handle, false);
			return new UserContentManagerClassOwnedHandle (handle);
		}

		/// <summary>
		/// The destination must hold at least Marshal.SizeOf of the data struct bytes, because the
		/// full structure is written there.
		/// </summary>
		public void CopyTo (IntPtr ptr) {
			var val = Marshal.PtrToStructure<UserContentManagerClassData>(handle);
			Marshal.StructureToPtr(val, ptr, false);
		}

		/// <summary>
		/// Returns a duplicate under an unowned handle, so the duplicate is not freed when the
		/// returned handle is disposed.
		/// </summary>
		public UserContentManagerClassUnownedHandle UnownedCopy() 
			{
				var structSize = Marshal.SizeOf<UserContentManagerClassData>();
				var copiedHandle = GLib.Functions.Memdup2(this.handle, (nuint) structSize);
				return new UserContentManagerClassUnownedHandle(copiedHandle);
			}

		/// <summary>
		/// Releases the block with GLib's Free and reports success to SafeHandle.
		/// </summary>
		protected override bool ReleaseHandle () {
			GLib.Functions.Free (handle);
			return true;
		}
	}

	public abstract partial class UserContentManagerClassArrayHandle : SafeHandle
	{
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected UserContentManagerClassArrayHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle) { }
	}

	public partial class UserContentManagerClassArrayUnownedHandle : UserContentManagerClassArrayHandle
	{
		private static UserContentManagerClassArrayUnownedHandle nullHandle = null;
		public static UserContentManagerClassArrayUnownedHandle NullHandle => nullHandle ?? (nullHandle = new UserContentManagerClassArrayUnownedHandle());

		int length;

		internal UserContentManagerClassArrayUnownedHandle () : base (false) { }
		public UserContentManagerClassArrayUnownedHandle (IntPtr ptr, int length) : base (false) {
			this.length = length;
			SetHandle (ptr);
		}

		/// <summary>
		/// Non-null variant of the conversion below: a zero pointer throws
		/// InvalidOperationException.
		/// </summary>
		public WebKit.UserContentManagerClass[] ToArray(int length) => ToNullableArray(length) ?? throw new InvalidOperationException("Handle is invalid");

		/// <summary>
		/// Walks length structs laid back to back; with size S and length 2, reads come from handle
		/// and handle + S. Each struct is copied into owned memory, so the returned wrappers stay
		/// valid after the native array goes away, and a zero pointer gives null.
		/// </summary>
		public WebKit.UserContentManagerClass[]? ToNullableArray(int length) {
			if (IsInvalid)
				return null;

			var managedArray = new WebKit.UserContentManagerClass[length];
			var currentHandle = handle;

			for (int i = 0; i < length; i++)
			{

				var ownedHandle = new UserContentManagerClassUnownedHandle(currentHandle).Copy();
				managedArray[i] = new WebKit.UserContentManagerClass(ownedHandle);
				var structSize = Marshal.SizeOf<UserContentManagerClassData>();
				currentHandle += structSize;
			}

			return managedArray;
		}

		protected override bool ReleaseHandle () => throw new Exception ("UnownedHandle must not be freed");
	}

	public partial class UserContentManagerClassArrayOwnedHandle : UserContentManagerClassArrayHandle
	{
		UserContentManagerClassArrayOwnedHandle (IntPtr ptr) : base (true) => SetHandle (ptr);

		/// <summary>
		/// Builds one native block of data.Length structs with MallocN and fills it, in order, from
		/// each element's own native structure.
		/// </summary>
		public static UserContentManagerClassArrayOwnedHandle Create (WebKit.UserContentManagerClass[] data)
		{
			var structSize = Marshal.SizeOf<UserContentManagerClassData>();
			var handle = GLib.Functions.MallocN ((nuint) data.Length, (nuint) structSize);
			
			unsafe
			{
				var ptr = (UserContentManagerClassData*) handle;
				for (var i = 0; i < data.Length; i++)
				{
					var valHandlePtr = (UserContentManagerClassData*)data[i].Handle.DangerousGetHandle();
					// The destination bound equals structSize, so each slot receives exactly one
					// struct and no more.
					Buffer.MemoryCopy(valHandlePtr, ptr, structSize, structSize);
					ptr++;
				}
			}

			return new UserContentManagerClassArrayOwnedHandle (handle);
		}

		/// <summary>
		/// Frees the whole contiguous block in one call, since Create allocated it as one block.
		/// </summary>
		protected override bool ReleaseHandle () {
			GLib.Functions.Free (handle);
			return true;
		}
	}

	public partial class UserContentManagerHandle : GObject.Internal.ObjectHandle
	{
		/// <summary>
		/// Wraps an existing manager instance pointer through the GObject handle base.
		/// </summary>
		public UserContentManagerHandle(IntPtr handle) : base (handle) { }
	}
}
