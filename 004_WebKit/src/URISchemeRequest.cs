using System;

namespace WebKit;

/// <summary>
/// A request for a registered custom scheme. It is answered through Finish, FinishError or
/// FinishWithResponse.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.Handle<WebKit.Internal.URISchemeRequestHandle>]
public sealed class URISchemeRequest : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    /// <summary>
    /// Only binds an existing handle and adds no reference itself.
    /// </summary>
    protected internal URISchemeRequest(WebKit.Internal.URISchemeRequestHandle handle) : base(handle)
    {
    }
    [Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public URISchemeRequest(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments))
    {
    }
    [Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected URISchemeRequest(GObject.CreationData data) : base(data)
    {
    }
    public static WebKit.URISchemeRequest NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        var constructed = GObject.Internal.Object.NewWithProperties(WebKit.URISchemeRequest.GetGType(), constructArguments);
        return WebKit.URISchemeRequest.CreateInstance(constructed);
    }
    /// <summary>
    /// Transfers ownership of ptr to the caller, disables the finalizer on owned handles.
    /// </summary>
    /// <param name="ptr"></param>
    /// <param name="ownsHandle">False for owned wrappers, true for unowned wrappers</param>
    public static WebKit.URISchemeRequest NewFromPointer(nint ptr, bool ownsHandle) => (WebKit.URISchemeRequest) GObject.Internal.InstanceWrapper.WrapHandle<WebKit.URISchemeRequest>(ptr, ownsHandle);
    /// <summary>
    /// The constructed pointer brings one reference. It is dropped after AddToggleRef, so the
    /// toggle reference from the cache keeps the object alive.
    /// </summary>
    private static WebKit.URISchemeRequest CreateInstance(System.IntPtr ptr)
    {
        var handle = new WebKit.Internal.URISchemeRequestHandle(ptr);
        WebKit.URISchemeRequest instance = new WebKit.URISchemeRequest(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        GObject.Internal.Object.Unref(ptr);
        return instance;
    }
    /// <summary>
    /// Same reference steps as CreateInstance, run in Setup once the base constructor has bound the
    /// handle.
    /// </summary>
    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        var handle = new WebKit.Internal.URISchemeRequestHandle(GObject.Internal.Object.NewWithProperties(WebKit.URISchemeRequest.GetGType(), arguments));
        return new GObject.CreationData
        {
            Handle = handle,
            Setup = (GObject.Object obj) =>
            {
                GObject.Internal.InstanceCache.AddToggleRef(obj);
                GObject.Internal.Object.Unref(obj.Handle.DangerousGetHandle());
                return;
            }
        };
    }
    public static new GObject.Type GetGType()
    {
        return (GObject.Type) WebKit.Internal.URISchemeRequest.GetGType();
    }
    /// <summary>
    /// Adds a toggle reference and drops none.
    /// </summary>
    static object GObject.InstanceFactory.Create(System.IntPtr ptr, bool ownsHandle)
    {
        var handle = new WebKit.Internal.URISchemeRequestHandle(ptr);
        WebKit.URISchemeRequest instance = new WebKit.URISchemeRequest(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        return instance;
    }
    /// <summary>
    /// Finish a #WebKitURISchemeRequest, successfully providing the requested contents.
    /// @stream will be used to provide the response data.
    ///
    /// If @stream_length is -1, then it will be read until the end. This mode will block
    /// while reading. To avoid this you should either avoid passing -1, or read <paramref>stream</paramref> from
    /// a thread.
    /// </summary>
    /// <param name="stream"><parameter>stream</parameter> for the response</param>
    /// <param name="streamLength">stream length, or -1</param>
    /// <param name="contentType">Content-Type of the response, or %NULL</param>
    public void Finish(Gio.InputStream stream, long streamLength, string? contentType)
    {
        // A nullable handle is used so that a null contentType crosses as NULL.
        using var contentType_Native = GLib.Internal.NullableUtf8StringOwnedHandle.Create(contentType);
        // With streamLength -1 the
        // stream is read to its end and the read blocks. Passing the real length avoids that: for
        // a 4096-byte body, pass 4096.
        WebKit.Internal.URISchemeRequest.Finish(this.Handle.DangerousGetHandle(), stream.Handle.DangerousGetHandle(), streamLength, contentType_Native);
    }
    /// <summary>
    /// Finish a #WebKitURISchemeRequest reporting an error.
    /// </summary>
    /// <param name="error">an error</param>
    [global::GLib.Version("2.2")]
    public void FinishError(GLib.Error error)
    {
        // The error crosses through its handle unchanged.
        WebKit.Internal.URISchemeRequest.FinishError(this.Handle.DangerousGetHandle(), error.Handle);
    }
    /// <summary>
    /// Finish a #WebKitURISchemeRequest successfully with a #WebKitURISchemeResponse.
    /// </summary>
    /// <param name="response">a #WebKitURISchemeResponse</param>
    [global::GLib.Version("2.36")]
    public void FinishWithResponse(WebKit.URISchemeResponse response)
    {
        // Only the native handle of response is passed, so its status, headers and content type
        // are whatever was set on it at this point.
        WebKit.Internal.URISchemeRequest.FinishWithResponse(this.Handle.DangerousGetHandle(), response.Handle.DangerousGetHandle());
    }
    /// <summary>
    /// Gets the HTTP message body associated to the request, if any.  This can be used as
    /// an upload data stream when changing the request URI.
    /// </summary>
    /// <returns>the #GInputStream representing the HTTP body of a request.</returns>
    [global::GLib.Version("2.40")]
    public Gio.InputStream GetHttpBody()
    {
        var __result = WebKit.Internal.URISchemeRequest.GetHttpBody(this.Handle.DangerousGetHandle());
        // The body stream is wrapped with ownsHandle true, while GetWebView passes false. The two
        // flags differ on purpose and should be kept apart.
        return (Gio.InputStream) GObject.Internal.InstanceWrapper.WrapHandle<Gio.InputStream>(__result, true);
    }
    /// <summary>
    /// Gets the #SoupMessageHeaders associated with the URI request, if the request is
    /// HTTP or HTTPS.
    /// </summary>
    /// <returns>The #SoupMessageHeaders if the request is HTTP.</returns>
    [global::GLib.Version("2.36")]
    public Soup.MessageHeaders GetHttpHeaders()
    {
        var __result = WebKit.Internal.URISchemeRequest.GetHttpHeaders(this.Handle.DangerousGetHandle());
        return new Soup.MessageHeaders(__result.OwnedCopy());
    }
    /// <summary>
    /// Gets the HTTP method associated to the request, if any.  This can be used
    /// to check the method of a request in a #WebKitURISchemeHandler.
    /// </summary>
    /// <returns>the HTTP method of the request.</returns>
    [global::GLib.Version("2.36")]
    public string GetHttpMethod()
    {
        var __result = WebKit.Internal.URISchemeRequest.GetHttpMethod(this.Handle.DangerousGetHandle());
        return ((GLib.Internal.NonNullableUtf8StringHandle) __result).ConvertToString();
    }
    /// <summary>
    /// Gets the path for @request
    /// </summary>
    /// <returns>a string with the path for @request</returns>
    public string GetPath()
    {
        var __result = WebKit.Internal.URISchemeRequest.GetPath(this.Handle.DangerousGetHandle());
        return ((GLib.Internal.NonNullableUtf8StringHandle) __result).ConvertToString();
    }
    /// <summary>
    /// Gets the URI scheme of the request. This is useful if the same
    /// #WebKitURISchemeHandler is registered for multiple schemes.
    /// </summary>
    /// <returns>the URI scheme of request.</returns>
    public string GetScheme()
    {
        var __result = WebKit.Internal.URISchemeRequest.GetScheme(this.Handle.DangerousGetHandle());
        return ((GLib.Internal.NonNullableUtf8StringHandle) __result).ConvertToString();
    }
    /// <summary>
    /// Gets the URI to which request points.
    /// </summary>
    /// <returns>the URI of request.</returns>
    public string GetUri()
    {
        var __result = WebKit.Internal.URISchemeRequest.GetUri(this.Handle.DangerousGetHandle());
        return ((GLib.Internal.NonNullableUtf8StringHandle) __result).ConvertToString();
    }
    /// <summary>
    /// Gets the #WebKitWebView that initiated the request.
    /// </summary>
    /// <returns>The #WebKitWebView that initiated the request.</returns>
    public WebKit.WebView GetWebView()
    {
        var __result = WebKit.Internal.URISchemeRequest.GetWebView(this.Handle.DangerousGetHandle());
        // The view is wrapped with ownsHandle false, unlike the body stream in GetHttpBody.
        return (WebKit.WebView) GObject.Internal.InstanceWrapper.WrapHandle<WebKit.WebView>(__result, false);
    }
}
