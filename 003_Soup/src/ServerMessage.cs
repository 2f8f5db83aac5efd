using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Soup;

/// <summary>
/// An HTTP Request.
/// </summary>
/// <remarks>
/// You will only need to deal directly with Soup.ServerMessage if
/// you have registered a raw handler with
/// <c>Soup.Server.AddHandler</c> or
/// <c>Soup.Server.AddEarlyHandler</c>.
/// </remarks>
[UnsupportedOSPlatform("OSX"), UnsupportedOSPlatform("Windows"), GObject.Handle<Soup.Internal.ServerMessageHandle>]
public sealed class ServerMessage : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    /// <summary>
    /// Takes the handle as given; the factory methods above manage the reference counts around this
    /// call.
    /// </summary>
    protected internal ServerMessage(Soup.Internal.ServerMessageHandle handle) : base(handle)
    {
    }

    /// <summary>
    /// This constructor is obsolete and will be removed with the next stable release.
    /// </summary>
    /// <remarks>
    /// Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.
    /// </remarks>
    [Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public ServerMessage(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments))
    {
    }

    /// <summary>
    /// This constructor is obsolete and will be removed with the next stable version.
    /// </summary>
    [Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected ServerMessage(GObject.CreationData data) : base(data)
    {
    }

    public static ServerMessage NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        // Each construct argument must name a property that the ServerMessage GType accepts.
        return CreateInstance(GObject.Internal.Object.NewWithProperties(ServerMessage.GetGType(), constructArguments));
    }

    public static ServerMessage NewFromPointer(IntPtr ptr, bool ownsHandle)
    {
        // ownsHandle states whether the caller's reference passes to the wrapper; pass false for a
        // pointer that is only borrowed.
        return (ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<ServerMessage>(ptr, ownsHandle);
    }

    private static ServerMessage CreateInstance(IntPtr ptr)
    {
        var wrapperHandle = new Soup.Internal.ServerMessageHandle(ptr);
        var wrapper = new ServerMessage(wrapperHandle);
        GObject.Internal.InstanceCache.AddToggleRef(wrapper);
        // The reference returned by NewWithProperties is released only after the toggle reference
        // is in place; swapping these two lines could let the count reach zero and free the native
        // object under the new wrapper.
        GObject.Internal.Object.Unref(ptr);
        return wrapper;
    }

    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        // The native object is created before the base constructor runs, but Setup receives the
        // finished managed wrapper, so the toggle reference and the release of the creation
        // reference wait until that wrapper exists.
        var handle = new Soup.Internal.ServerMessageHandle(GObject.Internal.Object.NewWithProperties(ServerMessage.GetGType(), arguments));

        return new GObject.CreationData
        {
            Handle = handle,
            Setup = obj =>
            {
                GObject.Internal.InstanceCache.AddToggleRef(obj);
                // Same order as in CreateInstance: the creation reference is dropped only once the
                // toggle reference holds the object.
                GObject.Internal.Object.Unref(obj.Handle.DangerousGetHandle());
            }
        };
    }

    /// <summary>
    /// *undocumented*
    /// </summary>
    /// <returns>
    /// *undocumented*
    /// </returns>
    public static new GObject.Type GetGType()
    {
        return (GObject.Type) Soup.Internal.ServerMessage.GetGType();
    }

    /// <summary>
    /// Creates a new ServerMessage
    /// </summary>
    static object GObject.InstanceFactory.Create(IntPtr ptr, bool ownershipTransferred)
    {
        var handle = new Soup.Internal.ServerMessageHandle(ptr);
        var instance = new ServerMessage(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        return instance;
    }

    /// <summary>
    /// Gets the HTTP version of <paramref name="msg"/>.
    /// </summary>
    public HTTPVersion GetHttpVersion()
    {
        return Soup.Internal.ServerMessage.GetHttpVersion(Handle.DangerousGetHandle());
    }

    /// <summary>
    /// Returns the local address that <paramref name="msg"/> is bound to (or
    /// <c>null</c> if you don't know that yet).
    /// </summary>
    /// <returns>
    /// the local address
    /// </returns>
    public Gio.SocketAddress GetLocalAddress()
    {
        var _result = Soup.Internal.ServerMessage.GetLocalAddress(Handle.DangerousGetHandle());
        // Passing false means the message keeps its reference and the wrapper takes none from this
        // call. The result is null while the local address is not yet known.
        return (Gio.SocketAddress) GObject.Internal.InstanceWrapper.WrapNullableHandle<Gio.SocketAddress>(_result, false)!;
    }

    /// <summary>
    /// Returns the method of the request
    /// </summary>
    /// <returns>
    /// the HTTP method
    /// </returns>
    public string GetMethod()
    {
        var _result = Soup.Internal.ServerMessage.GetMethod(Handle.DangerousGetHandle());
        return _result.ConvertToString();
    }

    /// <summary>
    /// Returns the reason phrase from <paramref name="msg"/>'s status line.
    /// </summary>
    /// <returns>
    /// the reason phrase
    /// </returns>
    public string GetReasonPhrase()
    {
        var _result = Soup.Internal.ServerMessage.GetReasonPhrase(Handle.DangerousGetHandle());
        return _result.ConvertToString();
    }

    /// <summary>
    /// Returns the address of the peer that sent the message, if possible.
    /// </summary>
    /// <returns>
    /// the peer's address
    /// </returns>
    public Gio.SocketAddress GetRemoteAddress()
    {
        var _result = Soup.Internal.ServerMessage.GetRemoteAddress(Handle.DangerousGetHandle());
        // Same ownership as in GetLocalAddress; a null pointer yields null.
        return (Gio.SocketAddress) GObject.Internal.InstanceWrapper.WrapNullableHandle<Gio.SocketAddress>(_result, false)!;
    }

    /// <summary>
    /// Returns the host of the peer that sent the message.
    /// </summary>
    /// <returns>
    /// the remote host
    /// </returns>
    public string GetRemoteHost()
    {
        var _result = Soup.Internal.ServerMessage.GetRemoteHost(Handle.DangerousGetHandle());
        return _result.ConvertToString();
    }

    /// <summary>
    /// Gets <paramref name="msg"/>'s request body.
    /// </summary>
    public MessageBody GetRequestBody()
    {
        // The pointer belongs to the message; the wrapper gets an owned handle, so disposing the
        // wrapper is kept apart from the message's own hold on the body.
        return new MessageBody(Soup.Internal.ServerMessage.GetRequestBody(Handle.DangerousGetHandle()).OwnedCopy());
    }

    /// <summary>
    /// Gets <paramref name="msg"/>'s HTTP request headers.
    /// </summary>
    public MessageHeaders GetRequestHeaders()
    {
        // Owned handle for the same reason as in GetRequestBody.
        return new MessageHeaders(Soup.Internal.ServerMessage.GetRequestHeaders(Handle.DangerousGetHandle()).OwnedCopy());
    }

    /// <summary>
    /// Gets <paramref name="msg"/>'s response body.
    /// </summary>
    public MessageBody GetResponseBody()
    {
        // Owned handle for the same reason as in GetRequestBody.
        return new MessageBody(Soup.Internal.ServerMessage.GetResponseBody(Handle.DangerousGetHandle()).OwnedCopy());
    }

    /// <summary>
    /// Gets <paramref name="msg"/>'s HTTP response headers.
    /// </summary>
    public MessageHeaders GetResponseHeaders()
    {
        // Owned handle for the same reason as in GetRequestBody.
        return new MessageHeaders(Soup.Internal.ServerMessage.GetResponseHeaders(Handle.DangerousGetHandle()).OwnedCopy());
    }

    /// <summary>
    /// Returns the <c>GSocket</c> that <paramref name="msg"/> is associated with.
    /// </summary>
    /// <returns>
    /// the <c>GSocket</c>
    /// </returns>
    public Gio.Socket GetSocket()
    {
        var _result = Soup.Internal.ServerMessage.GetSocket(Handle.DangerousGetHandle());
        // Same ownership as in GetLocalAddress; a null pointer yields null.
        return (Gio.Socket) GObject.Internal.InstanceWrapper.WrapNullableHandle<Gio.Socket>(_result, false)!;
    }

    /// <summary>
    /// Gets the HTTP status code of <paramref name="msg"/>.
    /// </summary>
    /// <returns>
    /// the status code
    /// </returns>
    public uint GetStatus()
    {
        return Soup.Internal.ServerMessage.GetStatus(Handle.DangerousGetHandle());
    }

    /// <summary>
    /// Gets associated TLS peer certificate of <paramref name="msg"/>.
    /// </summary>
    /// <remarks>
    /// Since version 3.2.
    /// </remarks>
    /// <returns>
    /// the <c>GTlsCertificate</c>, or <c>null</c>
    /// </returns>
    [Version("3.2")]
    public Gio.TlsCertificate GetTlsPeerCertificate()
    {
        var _result = Soup.Internal.ServerMessage.GetTlsPeerCertificate(Handle.DangerousGetHandle());
        // Same ownership as in GetLocalAddress; null when the peer presented no certificate.
        return (Gio.TlsCertificate) GObject.Internal.InstanceWrapper.WrapNullableHandle<Gio.TlsCertificate>(_result, false)!;
    }

    /// <summary>
    /// Gets associated TLS peer certificate verification errors of <paramref name="msg"/>.
    /// </summary>
    /// <remarks>
    /// Since version 3.2.
    /// </remarks>
    /// <returns>
    /// a bitmask of <c>GTlsCertificateFlags</c>
    /// </returns>
    [Version("3.2")]
    public Gio.TlsCertificateFlags GetTlsPeerCertificateErrors()
    {
        // Zero means no verification errors; otherwise several flags can be set at once.
        return Soup.Internal.ServerMessage.GetTlsPeerCertificateErrors(Handle.DangerousGetHandle());
    }

    /// <summary>
    /// Returns the request URI for this message.
    /// </summary>
    public GLib.Uri GetUri()
    {
        // Owned handle for the same reason as in GetRequestBody.
        return new GLib.Uri(Soup.Internal.ServerMessage.GetUri(Handle.DangerousGetHandle()).OwnedCopy());
    }

    /// <summary>
    /// Tests whether or not the client is merely querying the server
    /// capabilities.
    /// </summary>
    /// <remarks>
    /// We represent an OPTIONS * request with a pseudo-HTTP-URI
    /// whose "path" is "*".
    /// </remarks>
    public bool IsOptionsPing()
    {
        return Soup.Internal.ServerMessage.IsOptionsPing(Handle.DangerousGetHandle());
    }

    /// <summary>
    /// Pauses I/O on <paramref name="msg"/>. This can be used when you need to return
    /// from the server callback without having the full response ready
    /// yet. Call <c>Soup.ServerMessage.Unpause</c> to resume I/O.
    /// </summary>
    /// <remarks>
    /// Since version 3.2.
    /// </remarks>
    [Version("3.2")]
    public void Pause()
    {
        // Needs native libsoup 3.2 or later. I/O stays stopped until Unpause is called, so a
        // handler that pauses must unpause later or the response is never written.
        Soup.Internal.ServerMessage.Pause(Handle.DangerousGetHandle());
    }

    /// <summary>
    /// Change the HTTP version of this message.
    /// </summary>
    /// <param name="version">
    /// a <c>Soup.HTTPVersion</c>
    /// </param>
    public void SetHttpVersion(HTTPVersion version)
    {
        Soup.Internal.ServerMessage.SetHttpVersion(Handle.DangerousGetHandle(), version);
    }

    /// <summary>
    /// Convenience function to set the status code of <paramref name="msg"/> and let
    /// you set the redirect URI that will go out with the response.
    /// </summary>
    /// <param name="statusCode">
    /// a redirect status code
    /// </param>
    /// <param name="redirectUri">
    /// the new URI for the resource
    /// </param>
    public void SetRedirect(uint statusCode, string redirectUri)
    {
        // redirectUri must not be null. The UTF-8 copy lives until this method returns, which is
        // after the native call.
        using var _redirectUri = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(redirectUri);
        Soup.Internal.ServerMessage.SetRedirect(Handle.DangerousGetHandle(), statusCode, _redirectUri);
    }

    /// <summary>
    /// Convenience function to set a <paramref name="msg"/>'s response body. If
    /// <paramref name="contentType"/> is <c>null</c>, the body must be empty.
    /// </summary>
    /// <param name="contentType">
    /// MIME Content-Type of the body
    /// </param>
    /// <param name="respUse">
    /// a <c>Soup.MemoryUse</c>
    /// </param>
    /// <param name="respBody">
    /// a data buffer containing the body of the message response.
    /// </param>
    public unsafe void SetResponse(string? contentType, MemoryUse respUse, Span<byte> respBody)
    {
        // A null contentType is passed as a NULL pointer, and then respBody must be empty.
        using var _contentType = GLib.Internal.NullableUtf8StringOwnedHandle.Create(contentType);
        // respBody is pinned only for this call, through the ref to its first element, so its data
        // may be used after the call only if respUse makes libsoup copy it. An empty span passes a
        // length of 0.
        Soup.Internal.ServerMessage.SetResponse(Handle.DangerousGetHandle(), _contentType, respUse, ref MemoryMarshal.GetReference(respBody), (nuint) respBody.Length);
    }

    /// <summary>
    /// Convenience function to set the status code and reason phrase
    /// on <paramref name="msg"/>.
    /// </summary>
    /// <param name="statusCode">
    /// the status code to set on the response.
    /// </param>
    /// <param name="reasonPhrase">
    /// a description of the status code.
    /// </param>
    public void SetStatus(uint statusCode, string? reasonPhrase)
    {
        // A null reasonPhrase is passed as a NULL pointer; the UTF-8 copy is freed when this
        // method returns.
        using var _reasonPhrase = GLib.Internal.NullableUtf8StringOwnedHandle.Create(reasonPhrase);
        Soup.Internal.ServerMessage.SetStatus(Handle.DangerousGetHandle(), statusCode, _reasonPhrase);
    }

    /// <summary>
    /// Steals an incoming socket for a CONNECT or websocket message.
    /// </summary>
    /// <remarks>
    /// After stealing the socket, the caller is responsible for
    /// closing it, et al.
    /// </remarks>
    /// <returns>
    /// the <c>Gio.IOStream</c> for <paramref name="msg"/>'s socket
    /// </returns>
    public Gio.IOStream StealConnection()
    {
        var _result = Soup.Internal.ServerMessage.StealConnection(Handle.DangerousGetHandle());
        // Passing true hands the stream's ownership to the caller, who must close it from now on.
        return (Gio.IOStream) GObject.Internal.InstanceWrapper.WrapHandle<Gio.IOStream>(_result, true)!;
    }

    /// <summary>
    /// Resumes I/O on <paramref name="msg"/>, if it was previously paused.
    /// </summary>
    /// <remarks>
    /// Since version 3.2.
    /// </remarks>
    [Version("3.2")]
    public void Unpause()
    {
        // Pairs with Pause and likewise needs native libsoup 3.2 or later.
        Soup.Internal.ServerMessage.Unpause(Handle.DangerousGetHandle());
    }

    /// <summary>
    /// *undocumented*
    /// </summary>
    public Gio.TlsCertificate TlsPeerCertificate
    {
        get
        {
            // Read through the GObject property system rather than the direct getter; the property
            // is declared as nullable.
            return TlsPeerCertificatePropertyDefinition.Get(this);
        }
    }

    /// <summary>
    /// *undocumented*
    /// </summary>
    public Gio.TlsCertificateFlags TlsPeerCertificateErrors
    {
        get
        {
            // Calls the same native getter as GetTlsPeerCertificateErrors;
            // TlsPeerCertificateErrorsPropertyDefinition is not involved here.
            return Soup.Internal.ServerMessage.GetTlsPeerCertificateErrors(Handle.DangerousGetHandle());
        }
    }

    /// <summary>
    /// A handler returns true to accept the peer certificate and false to reject it.
    /// </summary>
    public event GObject.ReturningSignalHandler<ServerMessage, ServerMessage.AcceptCertificateSignalArgs, bool> OnAcceptCertificate
    {
        add => AcceptCertificateSignal.Connect(this, value, false, null);
        remove => AcceptCertificateSignal.Disconnect(this, value);
    }

    public event GObject.SignalHandler<ServerMessage> OnConnected
    {
        add => ConnectedSignal.Connect(this, value, false, null);
        remove => ConnectedSignal.Disconnect(this, value);
    }

    public event GObject.SignalHandler<ServerMessage> OnDisconnected
    {
        add => DisconnectedSignal.Connect(this, value, false, null);
        remove => DisconnectedSignal.Disconnect(this, value);
    }

    public event GObject.SignalHandler<ServerMessage> OnFinished
    {
        add => FinishedSignal.Connect(this, value, false, null);
        remove => FinishedSignal.Disconnect(this, value);
    }

    public event GObject.SignalHandler<ServerMessage> OnGotBody
    {
        add => GotBodySignal.Connect(this, value, false, null);
        remove => GotBodySignal.Disconnect(this, value);
    }

    public event GObject.SignalHandler<ServerMessage, ServerMessage.GotChunkSignalArgs> OnGotChunk
    {
        add => GotChunkSignal.Connect(this, value, false, null);
        remove => GotChunkSignal.Disconnect(this, value);
    }

    public event GObject.SignalHandler<ServerMessage> OnGotHeaders
    {
        add => GotHeadersSignal.Connect(this, value, false, null);
        remove => GotHeadersSignal.Disconnect(this, value);
    }

    public event GObject.SignalHandler<ServerMessage> OnWroteBody
    {
        add => WroteBodySignal.Connect(this, value, false, null);
        remove => WroteBodySignal.Disconnect(this, value);
    }

    public event GObject.SignalHandler<ServerMessage, ServerMessage.WroteBodyDataSignalArgs> OnWroteBodyData
    {
        add => WroteBodyDataSignal.Connect(this, value, false, null);
        remove => WroteBodyDataSignal.Disconnect(this, value);
    }

    public event GObject.SignalHandler<ServerMessage> OnWroteChunk
    {
        add => WroteChunkSignal.Connect(this, value, false, null);
        remove => WroteChunkSignal.Disconnect(this, value);
    }

    public event GObject.SignalHandler<ServerMessage> OnWroteHeaders
    {
        add => WroteHeadersSignal.Connect(this, value, false, null);
        remove => WroteHeadersSignal.Disconnect(this, value);
    }

    public event GObject.SignalHandler<ServerMessage> OnWroteInformational
    {
        add => WroteInformationalSignal.Connect(this, value, false, null);
        remove => WroteInformationalSignal.Disconnect(this, value);
    }

    /// <summary>
    /// *undocumented*
    /// </summary>
    public static readonly GObject.Property<Gio.TlsCertificate?, ServerMessage> TlsPeerCertificatePropertyDefinition = new GObject.Property<Gio.TlsCertificate?, ServerMessage>("tls-peer-certificate", "TlsPeerCertificate");

    /// <summary>
    /// *undocumented*
    /// </summary>
    public static readonly GObject.Property<Gio.TlsCertificateFlags, ServerMessage> TlsPeerCertificateErrorsPropertyDefinition = new GObject.Property<Gio.TlsCertificateFlags, ServerMessage>("tls-peer-certificate-errors", "TlsPeerCertificateErrors");

    /// <summary>
    /// Emitted after receiving a TLS certificate for the message.
    /// </summary>
    /// <remarks>
    /// Return <c>true</c> if the TLS certificate is acceptable.
    /// </remarks>
    /// <param name="tlsPeerCertificate">
    /// the TLS peer certificate
    /// </param>
    /// <param name="tlsPeerErrors">
    /// the TLS peer verification errors
    /// </param>
    public sealed class AcceptCertificateSignalArgs : GObject.SignalArgs
    {
        public Gio.TlsCertificate? TlsPeerCertificate
        {
            // Args[0] holds the emitting ServerMessage, so signal parameters start at index 1: the
            // certificate is at 1 and the error flags at 2.
            get => GObject.SignalArgs.Extract<Gio.TlsCertificate>(Args[1]);
        }

        public Gio.TlsCertificateFlags TlsPeerErrors
        {
            get => GObject.SignalArgs.Extract<Gio.TlsCertificateFlags>(Args[2]);
        }
    }

    /// <summary>
    /// Emitted when the client sends a new "chunk" of the message
    /// body.
    /// </summary>
    /// <param name="chunk">
    /// the new body chunk
    /// </param>
    public sealed class GotChunkSignalArgs : GObject.SignalArgs
    {
        /// <summary>
        /// *undocumented*
        /// </summary>
        public GLib.Bytes? Chunk
        {
            // Index 1 is the first signal parameter after the emitting instance.
            get => GObject.SignalArgs.Extract<GLib.Bytes>(Args[1]);
        }
    }

    /// <summary>
    /// Emitted after writing a portion of the message body.
    /// </summary>
    /// <param name="chunkSize">
    /// size of the body chunk
    /// </param>
    public sealed class WroteBodyDataSignalArgs : GObject.SignalArgs
    {
        public uint ChunkSize
        {
            // Index 1 is the first signal parameter after the emitting instance.
            get => GObject.SignalArgs.Extract<uint>(Args[1]);
        }
    }

    /// <summary>
    /// Emitted after receiving a TLS certificate for the message.
    /// </summary>
    public static readonly GObject.ReturningSignal<ServerMessage, ServerMessage.AcceptCertificateSignalArgs, bool> AcceptCertificateSignal = new("accept-certificate", "OnAcceptCertificate");

    /// <summary>
    /// Emitted when the server connection was accepted and the
    /// request has started on the server.
    /// </summary>
    public static readonly GObject.Signal<ServerMessage> ConnectedSignal = new("connected", "OnConnected");

    /// <summary>
    /// Emitted when the connection of the message is closed.
    /// </summary>
    public static readonly GObject.Signal<ServerMessage> DisconnectedSignal = new("disconnected", "OnDisconnected");

    /// <summary>
    /// Emitted when all HTTP processing is finished for a message.
    /// </summary>
    public static readonly GObject.Signal<ServerMessage> FinishedSignal = new("finished", "OnFinished");

    /// <summary>
    /// Emitted when the entire body of the message has been read.
    /// </summary>
    public static readonly GObject.Signal<ServerMessage> GotBodySignal = new("got-body", "OnGotBody");

    /// <summary>
    /// Emitted when the client sends a new "chunk" of the message
    /// body.
    /// </summary>
    public static readonly GObject.Signal<ServerMessage, ServerMessage.GotChunkSignalArgs> GotChunkSignal = new("got-chunk", "OnGotChunk");

    /// <summary>
    /// Emitted when the request headers have been read.
    /// </summary>
    public static readonly GObject.Signal<ServerMessage> GotHeadersSignal = new("got-headers", "OnGotHeaders");

    /// <summary>
    /// Emitted after completing the write of the response body.
    /// </summary>
    public static readonly GObject.Signal<ServerMessage> WroteBodySignal = new("wrote-body", "OnWroteBody");

    /// <summary>
    /// Emitted after writing a portion of the message body.
    /// </summary>
    public static readonly GObject.Signal<ServerMessage, ServerMessage.WroteBodyDataSignalArgs> WroteBodyDataSignal = new("wrote-body-data", "OnWroteBodyData");

    /// <summary>
    /// Emitted when the server has finished writing a body chunk.
    /// </summary>
    public static readonly GObject.Signal<ServerMessage> WroteChunkSignal = new("wrote-chunk", "OnWroteChunk");

    /// <summary>
    /// Emitted after completing a write of the
    /// response headers.
    /// </summary>
    public static readonly GObject.Signal<ServerMessage> WroteHeadersSignal = new("wrote-headers", "OnWroteHeaders");

    /// <summary>
    /// Emitted after writing an informational response.
    /// </summary>
    public static readonly GObject.Signal<ServerMessage> WroteInformationalSignal = new("wrote-informational", "OnWroteInformational");
}
