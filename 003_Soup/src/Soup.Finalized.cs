/*
 * Wraps native libsoup types for .NET: two class-struct holders and a byte-range pair that each
 * own a native handle, a multipart input stream that yields one part at a time, and an HTTP server
 * with handlers, listening, TLS settings, properties and signals. Most wrapper methods pull the
 * raw pointer out of this object's SafeHandle, pass it to a matching Soup.Internal binding, and
 * wrap any returned pointer in a managed object. Native failures come back through an out error
 * handle and are rethrown as GLib.GException. The GObject-backed classes register each new wrapper
 * in the instance cache with a toggle reference and then drop the extra native reference that
 * creation handed over. All types are marked unsupported on Windows and OSX.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Soup
{
	/// <summary>Class representing SoupMultipartInputStreamClass.</summary>
	[global::System.Runtime.Versioning.UnsupportedOSPlatformAttribute("Windows")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatformAttribute("OSX")]
	public sealed class MultipartInputStreamClass
	{
		/// <summary>
		/// Equals and GetHashCode both defer to this owned handle, which keeps the two consistent
		/// with each other.
		/// </summary>
		public Soup.Internal.MultipartInputStreamClassOwnedHandle Handle { get; }
	
		public MultipartInputStreamClass(Soup.Internal.MultipartInputStreamClassOwnedHandle handle)
		{
			Handle = handle;
		}
	
		/// <summary>
		/// The parameterless form allocates a fresh native struct through the handle type's Create
		/// and routes it through the handle constructor.
		/// </summary>
		public MultipartInputStreamClass() : this(global::Soup.Internal.MultipartInputStreamClassOwnedHandle.Create())
		{
		}
	
		/// <summary>
		/// Null yields false and the same reference yields true before the handle comparison, so
		/// other.Handle is never read when other is null.
		/// </summary>
		public bool Equals(MultipartInputStreamClass other)
		{
			if (other is null) {
				return false;
			}
	
			if (ReferenceEquals(this, other)) {
				return true;
			}
	
			return Handle.Equals(other.Handle);
		}
	
		/// <summary>
		/// Any argument that is not a MultipartInputStreamClass, including null, fails the pattern
		/// match and yields false; otherwise the typed Equals decides.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj)) {
				return true;
			}
	
			return obj is MultipartInputStreamClass o && Equals(o);
		}
	
		public override int GetHashCode() => Handle.GetHashCode();
	}

	/// <summary>
	/// GObject-backed stream that reads multipart content over a base input stream; the
	/// pollable-input members forward to the Gio pollable bindings with this object's own pointer.
	/// </summary>
	[global::System.Runtime.Versioning.UnsupportedOSPlatformAttribute("Windows")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatformAttribute("OSX")]
	[GObject.HandleAttribute<global::Soup.Internal.MultipartInputStreamHandle>()]
	public sealed class MultipartInputStream : Gio.FilterInputStream, GObject.GTypeProvider, GObject.InstanceFactory, Gio.PollableInputStream
	{
		/// <summary>
		/// Only stores the handle and does no reference bookkeeping, so the factory paths below add
		/// the toggle ref and adjust the native count themselves.
		/// </summary>
		protected internal MultipartInputStream(Soup.Internal.MultipartInputStreamHandle handle) : base(handle) { }
	
		/// <summary>Constructs a new instance of <see cref="Soup.MultipartInputStream"/></summary>
		[global::System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
		public MultipartInputStream(params GObject.ConstructArgument[] constructArguments)
			: this(CreateLegacy(constructArguments))
		{
		}
	
		/// <summary>
		/// Receives the bundle built by CreateLegacy and passes its handle and Setup step to the
		/// base constructor.
		/// </summary>
		[global::System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
		protected MultipartInputStream(GObject.CreationData data) : base(data)
		{
		}
	
		/// <summary>
		/// Instantiates the native class for this GType from the property arguments, then applies
		/// the same ownership steps as New through CreateInstance.
		/// </summary>
		public static MultipartInputStream NewWithProperties(GObject.ConstructArgument[] constructArguments)
		{
			var ptr = GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments);
			return CreateInstance(ptr);
		}
	
		/// <summary>
		/// Adds the toggle ref but, unlike CreateInstance, never calls Unref, so the native count
		/// stays as the caller handed it.
		/// </summary>
		static object GObject.InstanceFactory.Create(IntPtr ptr, bool owned)
		{
			var wrapper = new MultipartInputStream(new Soup.Internal.MultipartInputStreamHandle(ptr));
			GObject.Internal.InstanceCache.AddToggleRef(wrapper);
	
			return wrapper;
		}
	
		/// <summary>
		/// Passes ownsHandle through unchanged to the shared wrapper lookup and casts the result to
		/// this type.
		/// </summary>
		public static MultipartInputStream NewFromPointer(nint ptr, bool ownsHandle) => (MultipartInputStream)GObject.Internal.InstanceWrapper.WrapHandle<MultipartInputStream>(ptr, ownsHandle);
	
		public static MultipartInputStream New(Soup.Message msg, Gio.InputStream baseStream)
		{
			// Neither msg nor baseStream is null-checked; a null argument throws when its Handle
			// is read, before the native call is made.
			var result = Soup.Internal.MultipartInputStream.New(((global::System.Runtime.InteropServices.SafeHandle)msg.Handle).DangerousGetHandle(), ((global::System.Runtime.InteropServices.SafeHandle)baseStream.Handle).DangerousGetHandle());
			return CreateInstance(result);
		}
	
		/// <summary>
		/// Shared tail of New and NewWithProperties: wrap the pointer, register the wrapper, then
		/// release the creation reference. Registration comes first so the cache already holds the
		/// object when that reference is released.
		/// </summary>
		static MultipartInputStream CreateInstance(nint ptr)
		{
			var wrapper = new MultipartInputStream(new Soup.Internal.MultipartInputStreamHandle(ptr));
			GObject.Internal.InstanceCache.AddToggleRef(wrapper);
	
			// We have received the ownership of the instance when created as managed.
			// Therefore remove the additional ref count we got at native side.
			GObject.Internal.Object.Unref(ptr);
	
			return wrapper;
		}
	
		/// <summary>
		/// Runs before any wrapper exists, so it can only create the native object and package the
		/// ownership steps into Setup; Setup later receives the constructed wrapper and performs
		/// the same toggle-ref-then-unref sequence that CreateInstance does at once.
		/// </summary>
		static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
		{
			var handle = new Soup.Internal.MultipartInputStreamHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
			return new GObject.CreationData
			{
				Handle = handle,
				Setup = obj =>
				{
					GObject.Internal.InstanceCache.AddToggleRef(obj);
	
					// We have received the ownership of the instance when created with legacy call.
					// Therefore remove the additional ref count we got at native side.
					GObject.Internal.Object.Unref(obj.Handle.DangerousGetHandle());
				}
			};
		}
	
		/// <summary>
		/// NewWithProperties and CreateLegacy both pass this GType so the native side knows which
		/// class to instantiate.
		/// </summary>
		public static GObject.Type GetGType()
		{
			return (GObject.Type)Soup.Internal.MultipartInputStream.GetGType();
		}
	
		/// <summary>
		/// Read-only; fetched through the "message" property definition rather than a direct native
		/// getter.
		/// </summary>
		public global::Soup.Message Message { 
			get => MessagePropertyDefinition.Get(this);
		}
	
		public static readonly GObject.Property<global::Soup.Message, global::Soup.MultipartInputStream> MessagePropertyDefinition = new GObject.Property<global::Soup.Message, global::Soup.MultipartInputStream>("message", "Message");
		[Version("2.28")]
		public bool CanPoll()
		{
			// The cast to GObject.Object reaches the base Handle, which supplies the instance
			// pointer expected by the pollable-interface bindings.
			var result = Gio.Internal.PollableInputStream.CanPoll((this as GObject.Object).Handle.DangerousGetHandle());
			return result;
		}
	
		[Version("2.28")]
		public GLib.Source CreateSource(Gio.Cancellable? cancellable)
		{
			// A null cancellable is sent as IntPtr.Zero; each call wraps the returned native
			// source pointer in a new GLib.Source.
			var result = new GLib.Source(Gio.Internal.PollableInputStream.CreateSource((this as GObject.Object).Handle.DangerousGetHandle(), (cancellable is null) ? IntPtr.Zero : ((global::System.Runtime.InteropServices.SafeHandle)cancellable.Handle).DangerousGetHandle()));
			return result;
		}
	
		[Version("2.28")]
		public bool IsReadable()
		{
			var result = Gio.Internal.PollableInputStream.IsReadable((this as GObject.Object).Handle.DangerousGetHandle());
			return result;
		}
	
		/// <summary>
		/// Returns the native byte count as nint. For example, a 4096-byte span passes 4096 as the
		/// limit; a failure surfaces as GLib.GException rather than as a return value.
		/// </summary>
		public nint ReadNonblocking(Span<byte> buffer, Gio.Cancellable? cancellable)
		{
			unsafe {
				// Pinning keeps the garbage collector from moving the span's memory while native
				// code writes into it.
				fixed (byte* bufferPtr = buffer)
				{
					var result = Gio.Internal.PollableInputStream.ReadNonblocking((this as GObject.Object).Handle.DangerousGetHandle(), ref *bufferPtr, (nuint)buffer.Length, (cancellable is null) ? IntPtr.Zero : ((global::System.Runtime.InteropServices.SafeHandle)cancellable.Handle).DangerousGetHandle(), out var error);
					// A valid error handle means the native call failed, so it throws; only an
					// invalid (empty) error handle lets the result through. Every method here that
					// takes an out error follows this pattern.
					return !error.IsInvalid ? throw new GLib.GException(error) : result;
				}
			}
		}
	
		/// <summary>Get Headers</summary>
		/// <returns>
		/// a MessageHeaders containing the part's
		/// headers, or <see langword="null"/> when there are no more parts or an error occurs.
		/// </returns>
		public Soup.MessageHeaders GetHeaders()
		{
			// An invalid result yields null for the no-headers case; otherwise MessageHeaders is
			// built from the handle returned by OwnedCopy.
			var result = Soup.Internal.MultipartInputStream.GetHeaders((this as GObject.Object).Handle.DangerousGetHandle());
			return !result.IsInvalid ? new Soup.MessageHeaders(result.OwnedCopy()) : null;
		}
		/// <summary>Next Part</summary>
		/// <param name="cancellable">a #GCancellable, or <see langword="null"/></param>
		/// <returns>
		/// a #GInputStream containing the
		/// headers and body of the next request/response
		/// chunk, or <see langword="null"/> when there are no more parts or an
		/// error occur.
		/// </returns>
		public Gio.InputStream NextPart(Gio.Cancellable? cancellable)
		{
			// A null cancellable is sent as IntPtr.Zero, and the returned part stream is wrapped
			// with the ownership flag set to true.
			var result = Soup.Internal.MultipartInputStream.NextPart((this as GObject.Object).Handle.DangerousGetHandle(), (cancellable is null) ? IntPtr.Zero : ((global::System.Runtime.InteropServices.SafeHandle)cancellable.Handle).DangerousGetHandle(), out var error);
			return !error.IsInvalid ? throw new GLib.GException(error) : (Gio.InputStream) GObject.Internal.InstanceWrapper.WrapNullableHandle<Gio.InputStream>(result, true);
		}
	
		public Gio.InputStream NextPartFinish(Gio.AsyncResult result)
		{
			// The result is cast to GObject.Object to reach its handle, so an AsyncResult that is
			// not a GObject.Object throws InvalidCastException; errors and wrapping then follow
			// NextPart.
			var _result = Soup.Internal.MultipartInputStream.NextPartFinish((this as GObject.Object).Handle.DangerousGetHandle(), ((global::System.Runtime.InteropServices.SafeHandle)((GObject.Object)result).Handle).DangerousGetHandle(), out var error);
			return !error.IsInvalid ? throw new GLib.GException(error) : (Gio.InputStream) GObject.Internal.InstanceWrapper.WrapNullableHandle<Gio.InputStream>(_result, true);
		}
	}

	/// <summary>Class representing SoupRange.</summary>
	[global::System.Runtime.Versioning.UnsupportedOSPlatformAttribute("Windows")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatformAttribute("OSX")]
	public sealed class Range
	{
		/// <summary>
		/// The class stores no other state; Start and End read and write through this handle.
		/// </summary>
		public Soup.Internal.RangeOwnedHandle Handle { get; }
	
		public Range(Soup.Internal.RangeOwnedHandle handle)
		{
			Handle = handle;
		}
	
		public Range() : this(global::Soup.Internal.RangeOwnedHandle.Create())
		{
		}
		/// <summary>
		/// Nothing ties Start to End here: any Int64 pair is accepted, for example Start 500 with
		/// End 100.
		/// </summary>
		public global::System.Int64 Start
		{
			get => Handle.GetStart();
			
			set => Handle.SetStart(value);
		}
	
		public global::System.Int64 End
		{
			get => Handle.GetEnd();
			
			set => Handle.SetEnd(value);
		}
	
		/// <summary>
		/// Same null check, then reference check, then handle comparison as the other struct
		/// wrappers.
		/// </summary>
		public bool Equals(Range other)
		{
			if (other is null) {
				return false;
			}
	
			if (ReferenceEquals(this, other)) {
				return true;
			}
	
			return Handle.Equals(other.Handle);
		}
	
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj)) {
				return true;
			}
	
			return obj is Range o && Equals(o);
		}
	
		public override int GetHashCode() => Handle.GetHashCode();
	}

	/// <summary>Class representing SoupServerClass.</summary>
	[global::System.Runtime.Versioning.UnsupportedOSPlatformAttribute("Windows")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatformAttribute("OSX")]
	public sealed class ServerClass
	{
		/// <summary>
		/// Owned handle for the server class struct; equality and hashing below both go through it.
		/// </summary>
		public Soup.Internal.ServerClassOwnedHandle Handle { get; }
	
		public ServerClass(Soup.Internal.ServerClassOwnedHandle handle)
		{
			Handle = handle;
		}
	
		public ServerClass() : this(global::Soup.Internal.ServerClassOwnedHandle.Create())
		{
		}
	
		/// <summary>
		/// Null yields false before other.Handle is read; otherwise the two handles decide
		/// equality.
		/// </summary>
		public bool Equals(ServerClass other)
		{
			if (other is null) {
				return false;
			}
	
			if (ReferenceEquals(this, other)) {
				return true;
			}
	
			return Handle.Equals(other.Handle);
		}
	
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj)) {
				return true;
			}
	
			return obj is ServerClass o && Equals(o);
		}
	
		public override int GetHashCode() => Handle.GetHashCode();
	}

	/// <summary>
	/// Wrapper for the native server object. Its methods forward to Soup.Internal.Server with this
	/// object's pointer, while properties and signals go through the static definitions near the
	/// end of the class.
	/// </summary>
	[global::System.Runtime.Versioning.UnsupportedOSPlatformAttribute("Windows")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatformAttribute("OSX")]
	[GObject.HandleAttribute<global::Soup.Internal.ServerHandle>()]
	public unsafe class Server : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
	{
		/// <summary>
		/// Stores the handle only; the factories below are responsible for registration and
		/// reference counts.
		/// </summary>
		protected internal Server(Soup.Internal.ServerHandle handle) : base(handle) { }
	
		/// <summary>Constructs a new instance of <see cref="Soup.Server"/></summary>
		[global::System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
		public Server(params GObject.ConstructArgument[] constructArguments)
			: this(CreateLegacy(constructArguments))
		{
		}
	
		[global::System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
		protected Server(GObject.CreationData data) : base(data)
		{
		}
	
		/// <summary>
		/// Same create, register and unref path as the stream's NewWithProperties, using the server
		/// GType.
		/// </summary>
		public static Server NewWithProperties(GObject.ConstructArgument[] constructArguments)
		{
			var ptr = GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments);
			return CreateInstance(ptr);
		}
	
		/// <summary>
		/// Wraps and registers an existing pointer without calling Unref, leaving the incoming
		/// reference count unchanged.
		/// </summary>
		static object GObject.InstanceFactory.Create(IntPtr ptr, bool owned)
		{
			var wrapper = new Server(new Soup.Internal.ServerHandle(ptr));
			GObject.Internal.InstanceCache.AddToggleRef(wrapper);
	
			return wrapper;
		}
	
		public static Server NewFromPointer(nint ptr, bool ownsHandle) => (Server)GObject.Internal.InstanceWrapper.WrapHandle<Server>(ptr, ownsHandle);
	
		/// <summary>
		/// Registration precedes Unref here too, so the native server is still referenced through
		/// the cache when the creation reference is dropped.
		/// </summary>
		static Server CreateInstance(nint ptr)
		{
			var wrapper = new Server(new Soup.Internal.ServerHandle(ptr));
			GObject.Internal.InstanceCache.AddToggleRef(wrapper);
	
			// We have received the ownership of the instance when created as managed.
			// Therefore remove the additional ref count we got at native side.
			GObject.Internal.Object.Unref(ptr);
	
			return wrapper;
		}
	
		/// <summary>
		/// Setup performs the ownership steps later on the finished wrapper, because this static
		/// method returns before the wrapper is constructed.
		/// </summary>
		static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
		{
			var handle = new Soup.Internal.ServerHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
			return new GObject.CreationData
			{
				Handle = handle,
				Setup = obj =>
				{
					GObject.Internal.InstanceCache.AddToggleRef(obj);
	
					// We have received the ownership of the instance when created with legacy call.
					// Therefore remove the additional ref count we got at native side.
					GObject.Internal.Object.Unref(obj.Handle.DangerousGetHandle());
				}
			};
		}
	
		public static GObject.Type GetGType()
		{
			return (GObject.Type)Soup.Internal.Server.GetGType();
		}
	
		public bool AcceptIostream(Gio.IOStream stream, Gio.SocketAddress? localAddr, Gio.SocketAddress? remoteAddr)
		{
			// stream is required and checked up front with ArgumentNullException; the two
			// addresses are optional and become IntPtr.Zero when null.
			var result = Soup.Internal.Server.AcceptIostream((this as GObject.Object).Handle.DangerousGetHandle(), (stream is null) ? throw new ArgumentNullException(nameof(stream)) : ((global::System.Runtime.InteropServices.SafeHandle)((GObject.Object)stream).Handle).DangerousGetHandle(), (localAddr is null) ? IntPtr.Zero : ((global::System.Runtime.InteropServices.SafeHandle)((GObject.Object)localAddr).Handle).DangerousGetHandle(), (remoteAddr is null) ? IntPtr.Zero : ((global::System.Runtime.InteropServices.SafeHandle)((GObject.Object)remoteAddr).Handle).DangerousGetHandle(), out var error);
			return !error.IsInvalid ? throw new GLib.GException(error) : result;
		}
	
		public void AddAuthDomain(Soup.AuthDomain authDomain)
		{
			// authDomain is not null-checked, so a null argument throws NullReferenceException
			// when its Handle is read.
			Soup.Internal.Server.AddAuthDomain((this as GObject.Object).Handle.DangerousGetHandle(), authDomain.Handle.DangerousGetHandle());
		}
		public void AddEarlyHandler(string? path, Soup.ServerCallback callback)
		{
			// The path handle is disposed by using when the method returns; a null path is allowed
			// by the nullable string handle.
			using var pathOwnedHandle = global::GLib.Internal.NullableUtf8StringOwnedHandle.Create(path);
			// The wrapper carries the managed delegate and supplies both the native entry point
			// and a DestroyNotify, so user data is sent as IntPtr.Zero.
			var callbackWrapper = new Soup.Internal.ServerCallbackNotifiedHandler(callback);
			Soup.Internal.Server.AddEarlyHandler((this as GObject.Object).Handle.DangerousGetHandle(), pathOwnedHandle, callbackWrapper.NativeCallback, IntPtr.Zero, callbackWrapper.DestroyNotify);
		}
		public void AddHandler(string? path, Soup.ServerCallback callback)
		{
			// Marshals the path and callback exactly as AddEarlyHandler does, differing only in
			// which native registration function receives them.
			using var pathOwnedHandle = global::GLib.Internal.NullableUtf8StringOwnedHandle.Create(path);
			var callbackWrapper = new Soup.Internal.ServerCallbackNotifiedHandler(callback);
			Soup.Internal.Server.AddHandler((this as GObject.Object).Handle.DangerousGetHandle(), pathOwnedHandle, callbackWrapper.NativeCallback, IntPtr.Zero, callbackWrapper.DestroyNotify);
		}
		/// <summary>Add WebsocketExtension</summary>
		/// <param name="extensionType">
		/// %SOUP_TYPE_WEBSOCKET_EXTENSION_MANAGER,
		/// %SOUP_TYPE_WEBSOCKET_EXTENSION_DEFLATE or a
		/// #SoupWebsocketExtension subclasses to add.
		/// </param>
		public void AddWebsocketExtension(GObject.Type extensionType)
		{
			Soup.Internal.Server.AddWebsocketExtension((this as GObject.Object).Handle.DangerousGetHandle(), extensionType);
		}
		/// <summary>Add WebsocketHandler</summary>
		/// <param name="path">a path</param>
		/// <param name="origin">the origin to accept connections from, or <see langword="null"/></param>
		/// <param name="protocols">the websocket sub-protocols supported, or <see langword="null"/></param>
		/// <param name="callback">
		/// the #SoupServerWebsocketCallback to invoke for
		/// incoming connections
		/// </param>
		public void AddWebsocketHandler(string? path, string? origin, string[]? protocols, Soup.ServerWebsocketCallback callback)
		{
			// path and origin go into disposable owned string handles, each of which may be null.
			using var pathOwnedHandle = global::GLib.Internal.NullableUtf8StringOwnedHandle.Create(path);
			using var originOwnedHandle = global::GLib.Internal.NullableUtf8StringOwnedHandle.Create(origin);
			// A null protocols array maps to the shared null handle; otherwise a new
			// null-terminated UTF-8 array is built from the strings.
			global::GLib.Internal.Utf8StringArrayNullTerminatedHandle protocolsOwnedHandle = (protocols is null) ? global::GLib.Internal.Utf8StringArrayNullTerminatedUnownedHandle.NullHandle : global::GLib.Internal.Utf8StringArrayNullTerminatedOwnedHandle.Create(protocols);
			// As with the other handlers, the delegate travels inside the wrapper and user data is
			// IntPtr.Zero.
			var callbackWrapper = new Soup.Internal.ServerWebsocketCallbackNotifiedHandler(callback);
			Soup.Internal.Server.AddWebsocketHandler((this as GObject.Object).Handle.DangerousGetHandle(), pathOwnedHandle, originOwnedHandle, protocolsOwnedHandle, callbackWrapper.NativeCallback, IntPtr.Zero, callbackWrapper.DestroyNotify);
		}
		public void Disconnect()
		{
			Soup.Internal.Server.Disconnect((this as GObject.Object).Handle.DangerousGetHandle());
		}
		public Gio.TlsAuthenticationMode GetTlsAuthMode()
		{
			var result = Soup.Internal.Server.GetTlsAuthMode((this as GObject.Object).Handle.DangerousGetHandle());
			return result;
		}
		public Gio.TlsCertificate GetTlsCertificate()
		{
			// Wrapped with the ownership flag false, unlike NextPart, which passes true.
			var result = (Gio.TlsCertificate) GObject.Internal.InstanceWrapper.WrapNullableHandle<Gio.TlsCertificate>(Soup.Internal.Server.GetTlsCertificate((this as GObject.Object).Handle.DangerousGetHandle()), false);
			return result;
		}
		public Gio.TlsDatabase GetTlsDatabase()
		{
			var result = (Gio.TlsDatabase) GObject.Internal.InstanceWrapper.WrapNullableHandle<Gio.TlsDatabase>(Soup.Internal.Server.GetTlsDatabase((this as GObject.Object).Handle.DangerousGetHandle()), false);
			return result;
		}
		public GLib.SList GetUris()
		{
			// Each call wraps the returned list pointer in a new GLib.SList.
			var result = new GLib.SList(Soup.Internal.Server.GetUris((this as GObject.Object).Handle.DangerousGetHandle()));
			return result;
		}
		public bool IsHttps()
		{
			var result = Soup.Internal.Server.IsHttps((this as GObject.Object).Handle.DangerousGetHandle());
			return result;
		}
		public bool Listen(Gio.SocketAddress address, Soup.ServerListenOptions options)
		{
			// address is dereferenced without a null check, and options pass through unchanged;
			// the method returns the native boolean unless a valid error handle triggers
			// GLib.GException.
			var result = Soup.Internal.Server.Listen((this as GObject.Object).Handle.DangerousGetHandle(), ((global::System.Runtime.InteropServices.SafeHandle)((GObject.Object)address).Handle).DangerousGetHandle(), (global::Soup.ServerListenOptions)options, out var error);
			return !error.IsInvalid ? throw new GLib.GException(error) : result;
		}
	
		public bool ListenAll(uint port, Soup.ServerListenOptions options)
		{
			// port and options are forwarded as-is; both casts are identity conversions.
			var result = Soup.Internal.Server.ListenAll((this as GObject.Object).Handle.DangerousGetHandle(), (uint)port, (global::Soup.ServerListenOptions)options, out var error);
			return !error.IsInvalid ? throw new GLib.GException(error) : result;
		}
	
		public bool ListenLocal(uint port, Soup.ServerListenOptions options)
		{
			// Same argument handling and error pattern as ListenAll, calling the local-only native
			// binding.
			var result = Soup.Internal.Server.ListenLocal((this as GObject.Object).Handle.DangerousGetHandle(), (uint)port, (global::Soup.ServerListenOptions)options, out var error);
			return !error.IsInvalid ? throw new GLib.GException(error) : result;
		}
	
		public bool ListenSocket(Gio.Socket socket, Soup.ServerListenOptions options)
		{
			// socket is cast to GObject.Object and dereferenced without a null check before the
			// native call.
			var result = Soup.Internal.Server.ListenSocket((this as GObject.Object).Handle.DangerousGetHandle(), ((global::System.Runtime.InteropServices.SafeHandle)((GObject.Object)socket).Handle).DangerousGetHandle(), (global::Soup.ServerListenOptions)options, out var error);
			return !error.IsInvalid ? throw new GLib.GException(error) : result;
		}
	
		public void PauseMessage(Soup.ServerMessage msg)
		{
			// Pause and unpause take the same ServerMessage pointer; msg is read without a null
			// check.
			Soup.Internal.Server.PauseMessage((this as GObject.Object).Handle.DangerousGetHandle(), msg.Handle.DangerousGetHandle());
		}
		public void RemoveAuthDomain(Soup.AuthDomain authDomain)
		{
			Soup.Internal.Server.RemoveAuthDomain((this as GObject.Object).Handle.DangerousGetHandle(), authDomain.Handle.DangerousGetHandle());
		}
		/// <summary>Remove Handler</summary>
		/// <param name="path">the path to remove a handler for</param>
		public void RemoveHandler(string path)
		{
			// Uses the non-nullable string handle, unlike the nullable one used by the add
			// methods.
			using var pathOwnedHandle = global::GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(path);
			Soup.Internal.Server.RemoveHandler((this as GObject.Object).Handle.DangerousGetHandle(), pathOwnedHandle);
		}
		/// <summary>Remove WebsocketExtension</summary>
		/// <param name="extensionType">
		/// %SOUP_TYPE_WEBSOCKET_EXTENSION_MANAGER,
		/// %SOUP_TYPE_WEBSOCKET_EXTENSION_DEFLATE or a
		/// #SoupWebsocketExtension subclasses to remove.
		/// </param>
		public void RemoveWebsocketExtension(GObject.Type extensionType)
		{
			Soup.Internal.Server.RemoveWebsocketExtension((this as GObject.Object).Handle.DangerousGetHandle(), extensionType);
		}
		public void SetTlsAuthMode(Gio.TlsAuthenticationMode mode)
		{
			Soup.Internal.Server.SetTlsAuthMode((this as GObject.Object).Handle.DangerousGetHandle(), (global::Gio.TlsAuthenticationMode)mode);
		}
		public void SetTlsCertificate(Gio.TlsCertificate certificate)
		{
			Soup.Internal.Server.SetTlsCertificate((this as GObject.Object).Handle.DangerousGetHandle(), ((global::System.Runtime.InteropServices.SafeHandle)((GObject.Object)certificate).Handle).DangerousGetHandle());
		}
		public void SetTlsDatabase(Gio.TlsDatabase tlsDatabase)
		{
			Soup.Internal.Server.SetTlsDatabase((this as GObject.Object).Handle.DangerousGetHandle(), ((global::System.Runtime.InteropServices.SafeHandle)((GObject.Object)tlsDatabase).Handle).DangerousGetHandle());
		}
		public void UnpauseMessage(Soup.ServerMessage msg)
		{
			Soup.Internal.Server.UnpauseMessage((this as GObject.Object).Handle.DangerousGetHandle(), msg.Handle.DangerousGetHandle());
		}
		/// <summary>
		/// Read-only; fetched through the "raw-paths" property definition.
		/// </summary>
		public bool RawPaths { 
			get => RawPathsPropertyDefinition.Get(this);
		}
	
		/// <summary>
		/// Get and set both go through the "server-header" property definition, and null is an
		/// accepted value.
		/// </summary>
		public string? ServerHeader { 
			get => ServerHeaderPropertyDefinition.Get(this);
			set => ServerHeaderPropertyDefinition.Set(this, value);
		}
	
		/// <summary>
		/// Reads and writes through the same native getter and setter as GetTlsAuthMode and
		/// SetTlsAuthMode, not through TlsAuthModePropertyDefinition.
		/// </summary>
		public Gio.TlsAuthenticationMode TlsAuthMode {
			get => Soup.Internal.Server.GetTlsAuthMode((this as GObject.Object).Handle.DangerousGetHandle());
			set => Soup.Internal.Server.SetTlsAuthMode((this as GObject.Object).Handle.DangerousGetHandle(), (global::Gio.TlsAuthenticationMode)value);
		}
		
		/// <summary>
		/// Set goes through the "tls-certificate" property definition, whereas SetTlsCertificate
		/// calls the native setter directly.
		/// </summary>
		public Gio.TlsCertificate TlsCertificate { 
			get => TlsCertificatePropertyDefinition.Get(this);
			set => TlsCertificatePropertyDefinition.Set(this, value);
		}
	
		public Gio.TlsDatabase TlsDatabase { 
			get => TlsDatabasePropertyDefinition.Get(this);
			set => TlsDatabasePropertyDefinition.Set(this, value);
		}
	
		/// <summary>
		/// Each definition pairs a native property name with its managed property name; Get and Set
		/// on it act on the server instance they are given.
		/// </summary>
		public static readonly GObject.Property<bool, global::Soup.Server> RawPathsPropertyDefinition = new GObject.Property<bool, global::Soup.Server>("raw-paths", "RawPaths");
		public static readonly GObject.Property<string, global::Soup.Server> ServerHeaderPropertyDefinition = new GObject.Property<string, global::Soup.Server>("server-header", "ServerHeader");
		public static readonly GObject.Property<Gio.TlsAuthenticationMode, global::Soup.Server> TlsAuthModePropertyDefinition = new GObject.Property<Gio.TlsAuthenticationMode, global::Soup.Server>("tls-auth-mode", "TlsAuthMode");
		public static readonly GObject.Property<Gio.TlsCertificate, global::Soup.Server> TlsCertificatePropertyDefinition = new GObject.Property<Gio.TlsCertificate, global::Soup.Server>("tls-certificate", "TlsCertificate");
		public static readonly GObject.Property<Gio.TlsDatabase, global::Soup.Server> TlsDatabasePropertyDefinition = new GObject.Property<Gio.TlsDatabase, global::Soup.Server>("tls-database", "TlsDatabase");
		/// <summary>
		/// Each signal definition pairs a native signal name with a managed event name; the events
		/// below connect and disconnect handlers through these definitions.
		/// </summary>
		public static readonly GObject.Signal<Soup.Server, Soup.Server.RequestAbortedSignalArgs> RequestAbortedSignal = new GObject.Signal<Soup.Server, Soup.Server.RequestAbortedSignalArgs>("request-aborted", "OnRequestAborted");
		public static readonly GObject.Signal<Soup.Server, Soup.Server.RequestFinishedSignalArgs> RequestFinishedSignal = new GObject.Signal<Soup.Server, Soup.Server.RequestFinishedSignalArgs>("request-finished", "OnRequestFinished");
		public static readonly GObject.Signal<Soup.Server, Soup.Server.RequestReadSignalArgs> RequestReadSignal = new GObject.Signal<Soup.Server, Soup.Server.RequestReadSignalArgs>("request-read", "OnRequestRead");
		public static readonly GObject.Signal<Soup.Server, Soup.Server.RequestStartedSignalArgs> RequestStartedSignal = new GObject.Signal<Soup.Server, Soup.Server.RequestStartedSignalArgs>("request-started", "OnRequestStarted");
		public event GObject.SignalHandler<Soup.Server, Soup.Server.RequestAbortedSignalArgs> OnRequestAborted {
			// Connects with this server as the instance and false as the final flag; remove
			// forwards the same delegate to Disconnect.
			add => RequestAbortedSignal.Connect(this, value, false);
			remove => RequestAbortedSignal.Disconnect(this, value);
		}
		
		public event GObject.SignalHandler<Soup.Server, Soup.Server.RequestFinishedSignalArgs> OnRequestFinished {
			add => RequestFinishedSignal.Connect(this, value, false);
			remove => RequestFinishedSignal.Disconnect(this, value);
		}
		
		public event GObject.SignalHandler<Soup.Server, Soup.Server.RequestReadSignalArgs> OnRequestRead {
			add => RequestReadSignal.Connect(this, value, false);
			remove => RequestReadSignal.Disconnect(this, value);
		}
		
		public event GObject.SignalHandler<Soup.Server, Soup.Server.RequestStartedSignalArgs> OnRequestStarted {
			add => RequestStartedSignal.Connect(this, value, false);
			remove => RequestStartedSignal.Disconnect(this, value);
		}
		
		public sealed class RequestAbortedSignalArgs : GObject.SignalArgs
		{
			/// <summary>Signal argument accessor.</summary>
			public global::Soup.ServerMessage Message { 
				// Index 1 holds the message because slot 0 of GObject signal arguments is the
				// emitting instance, here the server.
				get => GObject.SignalArgs.Extract<global::Soup.ServerMessage>(Args[1]);
			}
		}
		
		public sealed class RequestFinishedSignalArgs : GObject.SignalArgs
		{
			/// <summary>Signal argument accessor.</summary>
			public global::Soup.ServerMessage Message { 
				// Same layout as the aborted signal: slot 0 is the server, slot 1 the finished
				// message.
				get => GObject.SignalArgs.Extract<global::Soup.ServerMessage>(Args[1]);
			}
		}
		
		public sealed class RequestReadSignalArgs : GObject.SignalArgs
		{
			/// <summary>Signal argument accessor.</summary>
			public global::Soup.ServerMessage Message { 
				// Slot 1 carries the message whose request has been read; slot 0 is the server.
				get => GObject.SignalArgs.Extract<global::Soup.ServerMessage>(Args[1]);
			}
		}
		
		public sealed class RequestStartedSignalArgs : GObject.SignalArgs
		{
			/// <summary>Signal argument accessor.</summary>
			public global::Soup.ServerMessage Message { 
				// Slot 1 carries the message for the request being started, extracted as a
				// ServerMessage.
				get => GObject.SignalArgs.Extract<global::Soup.ServerMessage>(Args[1]);
			}
		}
	}
}
