/*
 * Binds the native Soup server-message API and manages memory holding its class struct.
 * ServerMessage holds P/Invoke entry points that take a raw message pointer to read request and
 * response parts and to set status, redirect and body. String, header and body results come back
 * in unowned handles, which do not free them. The class-record handles allocate, duplicate and
 * free copies of the native class struct in GLib memory, and the array handles walk or build
 * contiguous runs of those structs.
 */
namespace Soup.Internal {
	using System;
	using System.Runtime.InteropServices;

	#region Dynamic P/Invokes
#pragma warning disable 1591
	/// <summary>
	/// Each extern takes the raw SoupServerMessage pointer first; the platform attributes match
	/// those on the server bindings.
	/// </summary>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX"), System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class ServerMessage {

		[DllImport("Soup", EntryPoint = "soup_server_message_get_type")]
		public static extern nuint GetGType();
	
		[DllImport("Soup", EntryPoint = "soup_server_message_get_http_version")]
		public static extern HTTPVersion GetHttpVersion(
			/* SoupServerMessage* */ nint msg);
	
		[DllImport("Soup", EntryPoint = "soup_server_message_get_local_address")]
		public static extern nint GetLocalAddress(
			/* SoupServerMessage* */ nint msg);
	
		/// <summary>
		/// The method comes back in a non-nullable unowned handle, while the reason phrase and
		/// remote host use nullable handles and so may be null; none of these handles frees the
		/// text.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_message_get_method")]
		public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetMethod(
			/* SoupServerMessage* */ nint msg);
	
		[DllImport("Soup", EntryPoint = "soup_server_message_get_reason_phrase")]
		public static extern GLib.Internal.NullableUtf8StringUnownedHandle GetReasonPhrase(
			/* SoupServerMessage* */ nint msg);
	
		[DllImport("Soup", EntryPoint = "soup_server_message_get_remote_address")]
		public static extern nint GetRemoteAddress(
			/* SoupServerMessage* */ nint msg);
	
		[DllImport("Soup", EntryPoint = "soup_server_message_get_remote_host")]
		public static extern GLib.Internal.NullableUtf8StringUnownedHandle GetRemoteHost(
			/* SoupServerMessage* */ nint msg);
	
		/// <summary>
		/// Bodies and headers come back in unowned handles, so releasing them is not the caller's
		/// job.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_message_get_request_body")]
		public static extern MessageBodyUnownedHandle GetRequestBody(
			/* SoupServerMessage* */ nint msg);
	
		[DllImport("Soup", EntryPoint = "soup_server_message_get_request_headers")]
		public static extern MessageHeadersUnownedHandle GetRequestHeaders(
			/* SoupServerMessage* */ nint msg);
	
		[DllImport("Soup", EntryPoint = "soup_server_message_get_response_body")]
		public static extern MessageBodyUnownedHandle GetResponseBody(
			/* SoupServerMessage* */ nint msg);
	
		[DllImport("Soup", EntryPoint = "soup_server_message_get_response_headers")]
		public static extern MessageHeadersUnownedHandle GetResponseHeaders(
			/* SoupServerMessage* */ nint msg);
	
		[DllImport("Soup", EntryPoint = "soup_server_message_get_socket")]
		public static extern nint GetSocket(
			/* SoupServerMessage* */ nint msg);
	
		/// <summary>
		/// The status is returned as an unsigned code, the same type SetStatus and SetRedirect
		/// take.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_message_get_status")]
		public static extern uint GetStatus(
			/* SoupServerMessage* */ nint msg);
	
		/// <summary>
		/// Tagged with VersionAttribute 3.2, as are the certificate-errors getter, Pause and
		/// Unpause, recording the library version these entry points require.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_message_get_tls_peer_certificate")]
		[VersionAttribute("3.2")]
		public static extern nint GetTlsPeerCertificate(
			/* SoupServerMessage* */ nint msg);
	
		/// <summary>
		/// Returns a flags enum, so several certificate errors can be reported at once.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_message_get_tls_peer_certificate_errors")]
		[VersionAttribute("3.2")]
		public static extern Gio.TlsCertificateFlags GetTlsPeerCertificateErrors(
			/* SoupServerMessage* */ nint msg);
	
		[DllImport("Soup", EntryPoint = "soup_server_message_get_uri")]
		public static extern GLib.Internal.UriUnownedHandle GetUri(
			/* SoupServerMessage* */ nint msg);
	
		[DllImport("Soup", EntryPoint = "soup_server_message_is_options_ping")]
		public static extern bool IsOptionsPing(
			/* SoupServerMessage* */ nint msg);
	
		[DllImport("Soup", EntryPoint = "soup_server_message_pause")]
		[VersionAttribute("3.2")]
		public static extern void Pause(
			/* SoupServerMessage* */ nint msg);
	
		[DllImport("Soup", EntryPoint = "soup_server_message_set_http_version")]
		public static extern void SetHttpVersion(
			/* SoupServerMessage* */ nint msg,
			/* SoupHTTPVersion */ HTTPVersion version);
	
		[DllImport("Soup", EntryPoint = "soup_server_message_set_redirect")]
		public static extern void SetRedirect(
			/* SoupServerMessage* */ nint msg,
			/* guint */ uint statusCode,
			/* const char* */ GLib.Internal.NonNullableUtf8StringHandle redirectUri);
	
		/// <summary>
		/// The body is passed as ref byte, that is, the address of its first byte, with respLength
		/// giving the byte count; for a 5-byte array the caller passes a reference to element 0 and
		/// 5. MemoryUse tells the library how to treat that buffer, and contentType may be null.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_message_set_response")]
		public static extern void SetResponse(
			/* SoupServerMessage* */ nint msg,
			/* char* */ GLib.Internal.NullableUtf8StringHandle contentType,
			/* SoupMemoryUse */ MemoryUse respUse,
			/* guint8* */ ref byte respBody,
			/* gsize */ nuint respLength);
	
		/// <summary>
		/// The reason phrase may be null, unlike SetRedirect's URI, which must be a real string.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_message_set_status")]
		public static extern void SetStatus(
			/* SoupServerMessage* */ nint msg,
			/* guint */ uint statusCode,
			/* char* */ GLib.Internal.NullableUtf8StringHandle reasonPhrase);
	
		/// <summary>
		/// Returns the connection as a raw pointer, with no handle managing its lifetime.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_server_message_steal_connection")]
		public static extern nint StealConnection(
			/* SoupServerMessage* */ nint msg);
	
		[DllImport("Soup", EntryPoint = "soup_server_message_unpause")]
		[VersionAttribute("3.2")]
		public static extern void Unpause(
			/* SoupServerMessage* */ nint msg);
#pragma warning restore 1591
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
	public class ServerMessageClass  {
	}
	
	/// <summary>
	/// Same SafeHandle pattern as the server class handle, but the struct exposes only its parent
	/// class; a zero pointer is invalid, and the getter throws on a closed or invalid handle.
	/// </summary>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX"), System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public abstract class ServerMessageClassHandle : System.Runtime.InteropServices.SafeHandle
	{
		
		public sealed override bool IsInvalid => handle == System.IntPtr.Zero;
		
		protected ServerMessageClassHandle(bool ownsHandle) : base(System.IntPtr.Zero, ownsHandle)
		{
		}
		
		
		public GObject.Internal.ObjectClassData GetParentClass()
		{
			if(IsClosed || IsInvalid) {
				throw new System.InvalidOperationException("Handle is closed or invalid");
			}

			return Marshal.PtrToStructure<ServerMessageClassData>(handle).ParentClass;
		}
		
		/// <summary>
		/// Equality is by native address, so it agrees with GetHashCode, which hashes the pointer.
		/// </summary>
		public bool Equals(ServerMessageClassHandle other) {
			if(other is null) {
				return false;
			}

			if(this == other) {
				return true;
			}
			
			return handle.Equals(other.handle);
		}

		public override bool Equals(object obj) {
			return this == obj || (obj is ServerMessageClassHandle other && Equals(other));
		}
		
		public override int GetHashCode() => handle.GetHashCode();
	}
	
	public class ServerMessageClassUnownedHandle : ServerMessageClassHandle
	{
		static ServerMessageClassUnownedHandle nullHandle;
		public static ServerMessageClassUnownedHandle NullHandle => nullHandle ??= new ServerMessageClassUnownedHandle();
		
		internal ServerMessageClassUnownedHandle() : base(false) { }
		
		public ServerMessageClassUnownedHandle(nint ptr) : base(false)
		{
			SetHandle(ptr);
		}
		
		/// <summary>
		/// Copies the struct's bytes into new GLib memory and hands them to an owned handle that
		/// frees them.
		/// </summary>
		public ServerMessageClassOwnedHandle Copy()
		{
			int len = System.Runtime.InteropServices.Marshal.SizeOf<ServerMessageClassData>();
			var memory = GLib.Functions.Memdup2(handle, (nuint) len);
			return new ServerMessageClassOwnedHandle(memory);
		}
		
		protected override bool ReleaseHandle()
		{
			throw new Exception("UnownedHandle must not be freed");
		}
	}
	
	public class ServerMessageClassOwnedHandle : ServerMessageClassHandle
	{
		internal ServerMessageClassOwnedHandle() : base(true) { }
		
		public ServerMessageClassOwnedHandle(nint ptr) : base(true)
		{
			SetHandle(ptr);
		}
		
		/// <summary>
		/// Writes a default struct into fresh GLib memory, so every field starts zeroed or null
		/// before use.
		/// </summary>
		public static ServerMessageClassOwnedHandle Create()
		{
			var memory = GLib.Functions.Malloc((nuint) System.Runtime.InteropServices.Marshal.SizeOf<ServerMessageClassData>());
			System.Runtime.InteropServices.Marshal.StructureToPtr<ServerMessageClassData>(default(ServerMessageClassData), memory, false);
			return new ServerMessageClassOwnedHandle(memory);
		}
		
		public void CopyTo(nint ptr)
		{
			var data = System.Runtime.InteropServices.Marshal.PtrToStructure<ServerMessageClassData>(handle);
			System.Runtime.InteropServices.Marshal.StructureToPtr<ServerMessageClassData>(data, ptr, false);
		}
		
		/// <summary>
		/// The duplicate sits in an unowned handle, so this handle does not free it.
		/// </summary>
		public ServerMessageClassUnownedHandle UnownedCopy()
		{
			int len = System.Runtime.InteropServices.Marshal.SizeOf<ServerMessageClassData>();
			var memory = GLib.Functions.Memdup2(handle, (nuint) len);
			return new ServerMessageClassUnownedHandle(memory);
		}
		
		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
	
	public abstract class ServerMessageClassArrayHandle : System.Runtime.InteropServices.SafeHandle
	{
		
		public sealed override bool IsInvalid => handle == System.IntPtr.Zero;
		
		protected ServerMessageClassArrayHandle(bool ownsHandle) : base(System.IntPtr.Zero, ownsHandle)
		{
		}
	}
	
	public class ServerMessageClassArrayUnownedHandle : ServerMessageClassArrayHandle
	{
		static ServerMessageClassArrayUnownedHandle nullHandle;
		public static ServerMessageClassArrayUnownedHandle NullHandle => nullHandle ??= new ServerMessageClassArrayUnownedHandle();
		
		int length;
		
		internal ServerMessageClassArrayUnownedHandle() : base(false) { }
		
		public ServerMessageClassArrayUnownedHandle(nint ptr, int length) : base(false)
		{
			this.length = length;
			SetHandle(ptr);
		}
		
		public Soup.ServerMessageClass[] ToArray(int length)
		{
			return ToNullableArray(length) ?? throw new System.InvalidOperationException("Handle is invalid");
		}

		/// <summary>
		/// Returns null for a zero pointer; otherwise copies length structs read at offsets 0, S,
		/// 2S and so on for struct size S, so the result stays valid after the native array goes
		/// away.
		/// </summary>
		public Soup.ServerMessageClass[]? ToNullableArray(int length)
		{
			if(this.IsInvalid) {
				return null;
			}

			var result = new Soup.ServerMessageClass[length];
			IntPtr ptr = this.handle;
			
			for(int i = 0; i < length; i++) {
				var nativeItem = new ServerMessageClassUnownedHandle(ptr);
				var copied = nativeItem.Copy();
				result[i] = new Soup.ServerMessageClass(copied);
				ptr += System.Runtime.InteropServices.Marshal.SizeOf<ServerMessageClassData>();
			}
			
			return result;
		}
		
		protected override bool ReleaseHandle()
		{
			throw new Exception("UnownedHandle must not be freed");
		}
	}
	
	public class ServerMessageClassArrayOwnedHandle : ServerMessageClassArrayHandle
	{
		ServerMessageClassArrayOwnedHandle(nint ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// Packs each item's struct into one MallocN block of data.Length slots; the raw pointers
		/// are read without reference counting, so every item must stay alive during the copy.
		/// </summary>
		public unsafe static ServerMessageClassArrayOwnedHandle? Create(Soup.ServerMessageClass[] data)
		{
			int size = System.Runtime.InteropServices.Marshal.SizeOf<ServerMessageClassData>();
			var _dataPtr = (ServerMessageClassData*) GLib.Functions.MallocN((nuint) data.Length, (nuint) size);
			var _dataPtrPtr = _dataPtr;
			for(int i = 0; i < data.Length; i++) {
				var _items = (ServerMessageClassData*) data[i].Handle.DangerousGetHandle();
				Buffer.MemoryCopy(_items, _dataPtrPtr, size, size);
				_dataPtrPtr++;
			}
			return new ServerMessageClassArrayOwnedHandle((nint) _dataPtr);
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
	/// Typed GObject handle for a native server message; all behavior comes from ObjectHandle.
	/// </summary>
	public class ServerMessageHandle : GObject.Internal.ObjectHandle
	{
		public ServerMessageHandle(nint handle) : base(handle)
		 { }
	}
	#endregion
} // Soup.Internal
