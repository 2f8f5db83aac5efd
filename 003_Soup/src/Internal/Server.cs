/*
 * Binds the native Soup server API for .NET and supplies the glue that lets managed delegates
 * serve as its request callbacks. The Server class is a flat set of P/Invoke entry points that
 * take a raw server pointer first. Handler registration takes a native callback, a user-data
 * pointer and a destroy notifier, which the four callback handler classes build from a managed
 * delegate. Each handler turns the native arguments into managed wrappers and calls the delegate;
 * the handlers differ only in how long a GCHandle keeps them alive. The ServerClass handle types
 * allocate, copy and free the native class struct in GLib memory.
 */
namespace Soup.Internal {
	using System;
	using System.Runtime.InteropServices;

	#region Dynamic P/Invokes
#pragma warning disable 1591
	/// <summary>
	/// The platform attributes mark every binding here as unsupported on OSX and Windows, so the
	/// platform analyzer flags calls made there.
	/// </summary>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX"), System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class Server {

		/// <summary>
		/// Returns the registered GType of the native server class as a raw number.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_get_type")]
		public static extern nuint GetGType();
	
		/// <summary>
		/// Follows the GError convention: a false result means the call failed, and the out handle
		/// then carries the error, which that owned handle is responsible for freeing.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_accept_iostream")]
		public static extern bool AcceptIostream(
			/* SoupServer* */ nint server,
			/* GIOStream* */ nint stream,
			/* GSocketAddress* */ nint localAddr,
			/* GSocketAddress* */ nint remoteAddr,
			/* GError** */ out GLib.Internal.ErrorOwnedHandle error);
	
		[DllImport("Soup", EntryPoint = "soup_server_add_auth_domain")]
		public static extern void AddAuthDomain(
			/* SoupServer* */ nint server,
			/* SoupAuthDomain* */ nint authDomain);
	
		/// <summary>
		/// Takes the same callback, user-data and destroy-notifier triple as AddHandler, so the
		/// NativeCallback and DestroyNotify pair from a ServerCallbackNotifiedHandler fits it; the
		/// nullable path handle lets null be passed.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_add_early_handler")]
		public static extern void AddEarlyHandler(
			/* SoupServer* */ nint server,
			/* char* */ GLib.Internal.NullableUtf8StringHandle path,
			/* SoupServerCallback* */ ServerCallback callback,
			/* void* */ nint userData,
			/* GDestroyNotify */ GLib.Internal.DestroyNotify destroy);
	
		/// <summary>
		/// The callback delegate must stay reachable for as long as the native side may call it;
		/// ServerCallbackNotifiedHandler keeps itself pinned by a GCHandle until the destroy
		/// notifier it supplies is invoked.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_add_handler")]
		public static extern void AddHandler(
			/* SoupServer* */ nint server,
			/* char* */ GLib.Internal.NullableUtf8StringHandle path,
			/* SoupServerCallback* */ ServerCallback callback,
			/* void* */ nint userData,
			/* GDestroyNotify */ GLib.Internal.DestroyNotify destroy);
	
		[DllImport("Soup", EntryPoint = "soup_server_add_websocket_extension")]
		public static extern void AddWebsocketExtension(
			/* SoupServer* */ nint server,
			/* GType */ GObject.Type extensionType);
	
		/// <summary>
		/// Protocols are passed as a null-terminated UTF-8 string array, while path and origin may
		/// each be null.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_add_websocket_handler")]
		public static extern void AddWebsocketHandler(
			/* SoupServer* */ nint server,
			/* char* */ GLib.Internal.NullableUtf8StringHandle path,
			/* char* */ GLib.Internal.NullableUtf8StringHandle origin,
			/* gchar** */ GLib.Internal.Utf8StringArrayNullTerminatedHandle protocols,
			/* SoupServerWebsocketCallback* */ ServerWebsocketCallback callback,
			/* void* */ nint userData,
			/* GDestroyNotify */ GLib.Internal.DestroyNotify destroy);
	
		[DllImport("Soup", EntryPoint = "soup_server_disconnect")]
		public static extern void Disconnect(
			/* SoupServer* */ nint server);
	
		[DllImport("Soup", EntryPoint = "soup_server_get_tls_auth_mode")]
		public static extern Gio.TlsAuthenticationMode GetTlsAuthMode(
			/* SoupServer* */ nint server);
	
		[DllImport("Soup", EntryPoint = "soup_server_get_tls_certificate")]
		public static extern nint GetTlsCertificate(
			/* SoupServer* */ nint server);
	
		[DllImport("Soup", EntryPoint = "soup_server_get_tls_database")]
		public static extern nint GetTlsDatabase(
			/* SoupServer* */ nint server);
	
		/// <summary>
		/// The list comes back in an owned handle, so releasing its memory is that handle's job.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_get_uris")]
		public static extern GLib.Internal.SListOwnedHandle GetUris(
			/* SoupServer* */ nint server);
	
		[DllImport("Soup", EntryPoint = "soup_server_is_https")]
		public static extern bool IsHttps(
			/* SoupServer* */ nint server);
	
		/// <summary>
		/// The four listen calls share the GError pattern of AcceptIostream: false on failure, with
		/// the error in the out handle.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_listen")]
		public static extern bool Listen(
			/* SoupServer* */ nint server,
			/* GSocketAddress* */ nint address,
			/* SoupServerListenOptions */ ServerListenOptions options,
			/* GError** */ out GLib.Internal.ErrorOwnedHandle error);
	
		/// <summary>
		/// The port is a guint, so only unsigned values can be passed.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_listen_all")]
		public static extern bool ListenAll(
			/* SoupServer* */ nint server,
			/* guint */ uint port,
			/* SoupServerListenOptions */ ServerListenOptions options,
			/* GError** */ out GLib.Internal.ErrorOwnedHandle error);
	
		[DllImport("Soup", EntryPoint = "soup_server_listen_local")]
		public static extern bool ListenLocal(
			/* SoupServer* */ nint server,
			/* guint */ uint port,
			/* SoupServerListenOptions */ ServerListenOptions options,
			/* GError** */ out GLib.Internal.ErrorOwnedHandle error);
	
		[DllImport("Soup", EntryPoint = "soup_server_listen_socket")]
		public static extern bool ListenSocket(
			/* SoupServer* */ nint server,
			/* GSocket* */ nint socket,
			/* SoupServerListenOptions */ ServerListenOptions options,
			/* GError** */ out GLib.Internal.ErrorOwnedHandle error);
	
		[DllImport("Soup", EntryPoint = "soup_server_pause_message")]
		public static extern void PauseMessage(
			/* SoupServer* */ nint server,
			/* SoupMessage* */ nint msg);
	
		[DllImport("Soup", EntryPoint = "soup_server_remove_auth_domain")]
		public static extern void RemoveAuthDomain(
			/* SoupServer* */ nint server,
			/* SoupAuthDomain* */ nint authDomain);
	
		/// <summary>
		/// Unlike the add calls, the path here uses a non-nullable handle, so it must hold a real
		/// string.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_remove_handler")]
		public static extern void RemoveHandler(
			/* SoupServer* */ nint server,
			/* const char* */ GLib.Internal.NonNullableUtf8StringHandle path);
	
		[DllImport("Soup", EntryPoint = "soup_server_remove_websocket_extension")]
		public static extern void RemoveWebsocketExtension(
			/* SoupServer* */ nint server,
			/* GType */ GObject.Type extensionType);
	
		[DllImport("Soup", EntryPoint = "soup_server_set_tls_auth_mode")]
		public static extern void SetTlsAuthMode(
			/* SoupServer* */ nint server,
			/* GTlsAuthenticationMode */ Gio.TlsAuthenticationMode mode);
	
		/// <summary>
		/// Certificate and database are passed and returned as raw pointers with no handle
		/// wrapping, so these bindings do not track their ownership.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_set_tls_certificate")]
		public static extern void SetTlsCertificate(
			/* SoupServer* */ nint server,
			/* GTlsCertificate* */ nint certificate);
	
		[DllImport("Soup", EntryPoint = "soup_server_set_tls_database")]
		public static extern void SetTlsDatabase(
			/* SoupServer* */ nint server,
			/* GTlsDatabase* */ nint tlsDatabase);
	
		[DllImport("Soup", EntryPoint = "soup_server_unpause_message")]
		public static extern void UnpauseMessage(
			/* SoupServer* */ nint server,
			/* SoupMessage* */ nint msg);
#pragma warning restore 1591
		}
	#endregion
} // Soup.Internal
namespace Soup.Internal {
	using System;
	using System.Runtime.InteropServices;


	#region CallbackAsyncHandler
	/// <summary>
	/// Adapter for a callback invoked one time: the constructor pins this object with a GCHandle so
	/// the delegate stays reachable, and the native delegate frees that handle right after the
	/// managed callback returns.
	/// </summary>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX"), System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public unsafe class ServerCallbackAsyncHandler
	{
		Soup.ServerCallback managedCallback;
		/// <summary>
		/// Keeps this object, and with it NativeCallback, reachable from the garbage collector
		/// until it is freed.
		/// </summary>
		System.Runtime.InteropServices.GCHandle gch;

		public Soup.Internal.ServerCallback NativeCallback;
	
		public ServerCallbackAsyncHandler (Soup.ServerCallback managed)
		{
			this.managedCallback = managed;
			gch = System.Runtime.InteropServices.GCHandle.Alloc (this);
			// Converts each native argument to its managed form: server and message are wrapped as
			// Soup objects, path becomes a string, and a zero query pointer becomes null instead
			// of a table.
			NativeCallback = delegate (nint server, nint msg, GLib.Internal.NonNullableUtf8StringHandle path, nint query, nint userData) {
				try {
					Soup.Server server_managed = (Soup.Server) GObject.Internal.InstanceWrapper.WrapHandle<Soup.Server>(server, false);
					Soup.ServerMessage msg_managed = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage>(msg, false);
					string path_managed = path.ConvertToString();
					GLib.HashTable query_managed = query == IntPtr.Zero ? null : new GLib.HashTable(GLib.Internal.HashTableOwnedHandle.FromUnowned(query));

					managedCallback (server_managed, msg_managed, path_managed, query_managed);
					// Freeing the handle after the call lets the garbage collector reclaim this
					// object and its delegate once the native side is done with them.
					gch.Free ();
				} catch (Exception e) {
					// Reports the exception through GLib's unhandled-exception hook, then rethrows
					// so it still propagates out of the delegate.
					GLib.UnhandledException.Raise(e);
					throw;
				} };
		}
	}
	#endregion

	#region CallbackCallHandler
	/// <summary>
	/// Holds no GCHandle, so the caller must keep this object referenced for as long as native code
	/// may call NativeCallback, such as the span of one synchronous call.
	/// </summary>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX"), System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public unsafe class ServerCallbackCallHandler
	{
		Soup.ServerCallback managedCallback;

		public Soup.Internal.ServerCallback NativeCallback;
	
		public ServerCallbackCallHandler (Soup.ServerCallback managed)
		{
			this.managedCallback = managed;
			// Same argument conversion as the other handlers, with nothing freed afterwards.
			NativeCallback = delegate (nint server, nint msg, GLib.Internal.NonNullableUtf8StringHandle path, nint query, nint userData) {
				try {
					Soup.Server server_managed = (Soup.Server) GObject.Internal.InstanceWrapper.WrapHandle<Soup.Server>(server, false);
					Soup.ServerMessage msg_managed = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage>(msg, false);
					string path_managed = path.ConvertToString();
					GLib.HashTable query_managed = query == IntPtr.Zero ? null : new GLib.HashTable(GLib.Internal.HashTableOwnedHandle.FromUnowned(query));

					managedCallback (server_managed, msg_managed, path_managed, query_managed);
				} catch (Exception e) {
					GLib.UnhandledException.Raise(e);
					throw;
				} };
		}
	}
	#endregion

	#region CallbackForeverHandler
	/// <summary>
	/// Allocates a GCHandle in the constructor, and nothing in this class frees it, so the object
	/// and its delegate stay reachable for the life of the process.
	/// </summary>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX"), System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public unsafe class ServerCallbackForeverHandler
	{
		Soup.ServerCallback managedCallback;
		System.Runtime.InteropServices.GCHandle gch;

		public Soup.Internal.ServerCallback NativeCallback;
	
		public ServerCallbackForeverHandler (Soup.ServerCallback managed)
		{
			this.managedCallback = managed;
			gch = System.Runtime.InteropServices.GCHandle.Alloc (this);
			NativeCallback = delegate (nint server, nint msg, GLib.Internal.NonNullableUtf8StringHandle path, nint query, nint userData) {
				try {
					Soup.Server server_managed = (Soup.Server) GObject.Internal.InstanceWrapper.WrapHandle<Soup.Server>(server, false);
					Soup.ServerMessage msg_managed = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage>(msg, false);
					string path_managed = path.ConvertToString();
					GLib.HashTable query_managed = query == IntPtr.Zero ? null : new GLib.HashTable(GLib.Internal.HashTableOwnedHandle.FromUnowned(query));

					managedCallback (server_managed, msg_managed, path_managed, query_managed);
				} catch (Exception e) {
					GLib.UnhandledException.Raise(e);
					throw;
				} };
		}
	}
	#endregion

	#region CallbackNotifiedHandler
	/// <summary>
	/// Pairs NativeCallback with a DestroyNotify: the object is pinned by a GCHandle when built and
	/// released when the native side invokes the destroy notifier, matching registration calls such
	/// as AddHandler that take both.
	/// </summary>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX"), System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public unsafe class ServerCallbackNotifiedHandler
	{

		public Soup.Internal.ServerCallback NativeCallback;
		public GLib.Internal.DestroyNotify DestroyNotify;

		Soup.ServerCallback managedCallback;
		System.Runtime.InteropServices.GCHandle gch;

		public ServerCallbackNotifiedHandler (Soup.ServerCallback managed)
		{
			// DestroyNotify is assigned before the null check and cleared again on the null path,
			// so a null managed callback yields null for both delegates and no GCHandle is
			// allocated.
			DestroyNotify = DestroyCallback;
			this.managedCallback = managed;
			if (managedCallback == null)
			{
				NativeCallback = null;
				DestroyNotify = null;
				return;
			}
			gch = System.Runtime.InteropServices.GCHandle.Alloc (this);
			NativeCallback = delegate (nint server, nint msg, GLib.Internal.NonNullableUtf8StringHandle path, nint query, nint userData) {
				try {
					Soup.Server server_managed = (Soup.Server) GObject.Internal.InstanceWrapper.WrapHandle<Soup.Server>(server, false);
					Soup.ServerMessage msg_managed = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage>(msg, false);
					string path_managed = path.ConvertToString();
					GLib.HashTable query_managed = query == IntPtr.Zero ? null : new GLib.HashTable(GLib.Internal.HashTableOwnedHandle.FromUnowned(query));

					managedCallback (server_managed, msg_managed, path_managed, query_managed);
				} catch (Exception e) {
					GLib.UnhandledException.Raise(e);
					throw;
				} };
		}

		/// <summary>
		/// Invoked by the native side when it drops the callback; freeing the handle lets the
		/// garbage collector reclaim this object. The userData argument is ignored.
		/// </summary>
		void DestroyCallback (nint userData)
		{
			gch.Free ();
		}
	}
	#endregion
} // Soup.Internal

namespace Soup.Internal {
	using System;
	using System.Runtime.InteropServices;
	#region Interfaces
	#endregion

	#region Record
	/// <summary>
	/// Empty record type; the handle types below carry the class struct data.
	/// </summary>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX"), System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class ServerClass  {
	}
	
	/// <summary>
	/// SafeHandle over a native ServerClassData struct; a zero pointer marks it invalid, and every
	/// getter refuses to read from a closed or invalid handle.
	/// </summary>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX"), System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public abstract class ServerClassHandle : System.Runtime.InteropServices.SafeHandle
	{
		
		public sealed override bool IsInvalid => handle == System.IntPtr.Zero;
		
		protected ServerClassHandle(bool ownsHandle) : base(System.IntPtr.Zero, ownsHandle)
		{
		}
		
		
		public GObject.Internal.ObjectClassData GetParentClass()
		{
			if(IsClosed || IsInvalid) {
				throw new System.InvalidOperationException("Handle is closed or invalid");
			}

			// Each getter marshals the whole struct from native memory and returns one field, so
			// every call reads the current native contents rather than a cached copy.
			return Marshal.PtrToStructure<ServerClassData>(handle).ParentClass;
		}
		    
		public ServerClassData.RequestStartedCallback GetRequestStarted()
		{
			if(IsClosed || IsInvalid) {
				throw new System.InvalidOperationException("Handle is closed or invalid");
			}

			return Marshal.PtrToStructure<ServerClassData>(handle).RequestStarted;
		}
		    
		public ServerClassData.RequestReadCallback GetRequestRead()
		{
			if(IsClosed || IsInvalid) {
				throw new System.InvalidOperationException("Handle is closed or invalid");
			}

			return Marshal.PtrToStructure<ServerClassData>(handle).RequestRead;
		}
		    
		public ServerClassData.RequestFinishedCallback GetRequestFinished()
		{
			if(IsClosed || IsInvalid) {
				throw new System.InvalidOperationException("Handle is closed or invalid");
			}

			return Marshal.PtrToStructure<ServerClassData>(handle).RequestFinished;
		}
		    
		public ServerClassData.RequestAbortedCallback GetRequestAborted()
		{
			if(IsClosed || IsInvalid) {
				throw new System.InvalidOperationException("Handle is closed or invalid");
			}

			return Marshal.PtrToStructure<ServerClassData>(handle).RequestAborted;
		}
		    
		public ServerClassData.PaddingInlineArray GetPadding()
		{
			if(IsClosed || IsInvalid) {
				throw new System.InvalidOperationException("Handle is closed or invalid");
			}

			return Marshal.PtrToStructure<ServerClassData>(handle).Padding;
		}
		
		/// <summary>
		/// Compares by native address, so two distinct handle objects over the same pointer are
		/// equal, which matches GetHashCode hashing the pointer.
		/// </summary>
		public bool Equals(ServerClassHandle other) {
			if(other is null) {
				return false;
			}

			// SafeHandle does not overload ==, so this is a reference check that short-circuits
			// the address comparison.
			if(this == other) {
				return true;
			}
			
			return handle.Equals(other.handle);
		}

		public override bool Equals(object obj) {
			return this == obj || (obj is ServerClassHandle other && Equals(other));
		}
		
		public override int GetHashCode() => handle.GetHashCode();
	}
	
	/// <summary>
	/// Handle over struct memory it does not own; because ownsHandle is false, SafeHandle does not
	/// call ReleaseHandle for it, so the throwing override is not reached in normal use.
	/// </summary>
	public class ServerClassUnownedHandle : ServerClassHandle
	{
		static ServerClassUnownedHandle nullHandle;
		/// <summary>
		/// Lazily creates one shared handle holding a zero pointer, which IsInvalid reports as
		/// invalid.
		/// </summary>
		public static ServerClassUnownedHandle NullHandle => nullHandle ??= new ServerClassUnownedHandle();
		
		internal ServerClassUnownedHandle() : base(false) { }
		
		public ServerClassUnownedHandle(nint ptr) : base(false)
		{
			SetHandle(ptr);
		}
		
		/// <summary>
		/// Duplicates the struct's bytes with Memdup2 into new GLib memory and returns an owned
		/// handle that frees the copy; with a struct size of S bytes, S bytes are copied from this
		/// handle's address.
		/// </summary>
		public ServerClassOwnedHandle Copy()
		{
			int len = System.Runtime.InteropServices.Marshal.SizeOf<ServerClassData>();
			var memory = GLib.Functions.Memdup2(handle, (nuint) len);
			return new ServerClassOwnedHandle(memory);
		}
		
		protected override bool ReleaseHandle()
		{
			throw new Exception("UnownedHandle must not be freed");
		}
	}
	
	public class ServerClassOwnedHandle : ServerClassHandle
	{
		internal ServerClassOwnedHandle() : base(true) { }
		
		public ServerClassOwnedHandle(nint ptr) : base(true)
		{
			SetHandle(ptr);
		}
		
		/// <summary>
		/// Allocates struct-sized GLib memory and writes a default struct into it, so every field
		/// starts zeroed or null; the false argument means no old contents are freed first, which
		/// matters because fresh memory holds arbitrary bytes.
		/// </summary>
		public static ServerClassOwnedHandle Create()
		{
			var memory = GLib.Functions.Malloc((nuint) System.Runtime.InteropServices.Marshal.SizeOf<ServerClassData>());
			System.Runtime.InteropServices.Marshal.StructureToPtr<ServerClassData>(default(ServerClassData), memory, false);
			return new ServerClassOwnedHandle(memory);
		}
		
		/// <summary>
		/// Marshals this handle's struct into ptr, which must hold room for one struct; the old
		/// contents there are overwritten without being freed.
		/// </summary>
		public void CopyTo(nint ptr)
		{
			var data = System.Runtime.InteropServices.Marshal.PtrToStructure<ServerClassData>(handle);
			System.Runtime.InteropServices.Marshal.StructureToPtr<ServerClassData>(data, ptr, false);
		}
		
		/// <summary>
		/// Duplicates the memory like Copy, but wraps it in an unowned handle, so this handle does
		/// not free the duplicate.
		/// </summary>
		public ServerClassUnownedHandle UnownedCopy()
		{
			int len = System.Runtime.InteropServices.Marshal.SizeOf<ServerClassData>();
			var memory = GLib.Functions.Memdup2(handle, (nuint) len);
			return new ServerClassUnownedHandle(memory);
		}
		
		/// <summary>
		/// Only owned handles release memory, using GLib's Free on the block they hold.
		/// </summary>
		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
	
	public abstract class ServerClassArrayHandle : System.Runtime.InteropServices.SafeHandle
	{
		
		public sealed override bool IsInvalid => handle == System.IntPtr.Zero;
		
		protected ServerClassArrayHandle(bool ownsHandle) : base(System.IntPtr.Zero, ownsHandle)
		{
		}
	}
	
	/// <summary>
	/// Views a contiguous native run of ServerClassData structs without owning it.
	/// </summary>
	public class ServerClassArrayUnownedHandle : ServerClassArrayHandle
	{
		static ServerClassArrayUnownedHandle nullHandle;
		public static ServerClassArrayUnownedHandle NullHandle => nullHandle ??= new ServerClassArrayUnownedHandle();
		
		int length;
		
		internal ServerClassArrayUnownedHandle() : base(false) { }
		
		public ServerClassArrayUnownedHandle(nint ptr, int length) : base(false)
		{
			this.length = length;
			SetHandle(ptr);
		}
		
		/// <summary>
		/// Same as ToNullableArray, but throws InvalidOperationException instead of returning null
		/// for a zero pointer.
		/// </summary>
		public Soup.ServerClass[] ToArray(int length)
		{
			return ToNullableArray(length) ?? throw new System.InvalidOperationException("Handle is invalid");
		}

		/// <summary>
		/// Returns null for a zero pointer; otherwise walks length structs spaced by the marshaled
		/// struct size, copying each so the result does not depend on the native array's lifetime.
		/// With length 3 and size S, items are read at offsets 0, S and 2S; with length 0 the
		/// result is an empty array.
		/// </summary>
		public Soup.ServerClass[]? ToNullableArray(int length)
		{
			if(this.IsInvalid) {
				return null;
			}

			var result = new Soup.ServerClass[length];
			IntPtr ptr = this.handle;
			
			for(int i = 0; i < length; i++) {
				var nativeItem = new ServerClassUnownedHandle(ptr);
				var copied = nativeItem.Copy();
				result[i] = new Soup.ServerClass(copied);
				ptr += System.Runtime.InteropServices.Marshal.SizeOf<ServerClassData>();
			}
			
			return result;
		}
		
		protected override bool ReleaseHandle()
		{
			throw new Exception("UnownedHandle must not be freed");
		}
	}
	
	public class ServerClassArrayOwnedHandle : ServerClassArrayHandle
	{
		ServerClassArrayOwnedHandle(nint ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// Allocates data.Length struct slots with MallocN and byte-copies each item's struct from
		/// its handle into consecutive slots, giving one contiguous block that ReleaseHandle frees.
		/// </summary>
		public unsafe static ServerClassArrayOwnedHandle? Create(Soup.ServerClass[] data)
		{
			int size = System.Runtime.InteropServices.Marshal.SizeOf<ServerClassData>();
			var _dataPtr = (ServerClassData*) GLib.Functions.MallocN((nuint) data.Length, (nuint) size);
			var _dataPtrPtr = _dataPtr;
			for(int i = 0; i < data.Length; i++) {
				// Takes each item's raw pointer without SafeHandle reference counting, so every
				// item must stay alive until its copy finishes.
				var _items = (ServerClassData*) data[i].Handle.DangerousGetHandle();
				Buffer.MemoryCopy(_items, _dataPtrPtr, size, size);
				_dataPtrPtr++;
			}
			return new ServerClassArrayOwnedHandle((nint) _dataPtr);
		}
		
		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
	#endregion
	#region Class
	/// <summary>
	/// Typed GObject handle for a native server instance; all behavior comes from ObjectHandle.
	/// </summary>
	public class ServerHandle : GObject.Internal.ObjectHandle
	{
		public ServerHandle(nint handle) : base(handle)
		 { }
	}
	#endregion
} // Soup.Internal
