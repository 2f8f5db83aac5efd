using System;

namespace WebKit;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.Handle<WebKit.Internal.URISchemeResponseHandle>]
public sealed class URISchemeResponse : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    /// <summary>
    /// Only binds an existing handle. The reference steps happen in the factory methods.
    /// </summary>
    protected internal URISchemeResponse(WebKit.Internal.URISchemeResponseHandle handle) : base(handle)
    {
    }
    [Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public URISchemeResponse(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments))
    {
    }
    [Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected URISchemeResponse(GObject.CreationData data) : base(data)
    {
    }
    public static WebKit.URISchemeResponse NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        var constructed = GObject.Internal.Object.NewWithProperties(WebKit.URISchemeResponse.GetGType(), constructArguments);
        return WebKit.URISchemeResponse.CreateInstance(constructed);
    }
    /// <summary>
    /// Transfers ownership of ptr to the caller, disables the finalizer on owned handles.
    /// </summary>
    /// <param name="ptr"></param>
    /// <param name="ownsHandle">False for owned wrappers, true for unowned wrappers</param>
    public static WebKit.URISchemeResponse NewFromPointer(nint ptr, bool ownsHandle) => (WebKit.URISchemeResponse) GObject.Internal.InstanceWrapper.WrapHandle<WebKit.URISchemeResponse>(ptr, ownsHandle);
    /// <summary>
    /// Creates a new #WebKitURISchemeResponse with the given @input_stream.
    /// </summary>
    /// <param name="inputStream">a #GInputStream for the response</param>
    /// <param name="streamLength">stream length, or -1</param>
    /// <returns>a new #WebKitURISchemeResponse for @input_stream.</returns>
    [global::GLib.Version("2.36")]
    public static WebKit.URISchemeResponse New(Gio.InputStream inputStream, long streamLength)
    {
        // streamLength is the body size, e.g. 1024 for a 1024-byte body, or -1 when it is not known.
        var constructed = WebKit.Internal.URISchemeResponse.New(inputStream.Handle.DangerousGetHandle(), streamLength);
        return WebKit.URISchemeResponse.CreateInstance(constructed);
    }
    /// <summary>
    /// The constructed pointer brings one reference. It is dropped only after AddToggleRef has
    /// registered the wrapper, so the toggle reference keeps the object alive.
    /// </summary>
    private static WebKit.URISchemeResponse CreateInstance(System.IntPtr ptr)
    {
        var handle = new WebKit.Internal.URISchemeResponseHandle(ptr);
        WebKit.URISchemeResponse instance = new WebKit.URISchemeResponse(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        GObject.Internal.Object.Unref(ptr);
        return instance;
    }
    /// <summary>
    /// Same reference steps as CreateInstance, deferred to Setup until the base constructor has
    /// bound the handle.
    /// </summary>
    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        var handle = new WebKit.Internal.URISchemeResponseHandle(GObject.Internal.Object.NewWithProperties(WebKit.URISchemeResponse.GetGType(), arguments));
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
        return (GObject.Type) WebKit.Internal.URISchemeResponse.GetGType();
    }
    /// <summary>
    /// Adds a toggle reference and drops none, unlike CreateInstance.
    /// </summary>
    static object GObject.InstanceFactory.Create(System.IntPtr ptr, bool ownsHandle)
    {
        var handle = new WebKit.Internal.URISchemeResponseHandle(ptr);
        WebKit.URISchemeResponse instance = new WebKit.URISchemeResponse(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        return instance;
    }
    /// <summary>
    /// Sets the Content-Type of the response.
    /// </summary>
    /// <param name="contentType">a Content-Type</param>
    [global::GLib.Version("2.36")]
    public void SetContentType(string contentType)
    {
        // contentType goes through a non-nullable handle, so unlike SetStatus it has no null form.
        using var contentType_Native = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(contentType);
        WebKit.Internal.URISchemeResponse.SetContentType(this.Handle.DangerousGetHandle(), contentType_Native);
    }
    /// <summary>
    /// Sets the #SoupMessageHeaders used in the response.
    /// </summary>
    /// <param name="headers">a #SoupMessageHeaders with the headers to be set</param>
    [global::GLib.Version("2.36")]
    public void SetHttpHeaders(Soup.MessageHeaders headers)
    {
        // Passes UnownedCopy of the headers handle, not the handle the caller keeps in headers.
        WebKit.Internal.URISchemeResponse.SetHttpHeaders(this.Handle.DangerousGetHandle(), headers.Handle.UnownedCopy());
    }
    /// <summary>
    /// Sets the status of the response.
    /// </summary>
    /// <param name="statusCode">the status code to set</param>
    /// <param name="reasonPhrase">the response HTTP reason phrase corresponding to <paramref>status_code</paramref>, or %NULL</param>
    [global::GLib.Version("2.36")]
    public void SetStatus(uint statusCode, string? reasonPhrase)
    {
        // A null reasonPhrase crosses as NULL, e.g. SetStatus(404, null).
        using var reasonPhrase_Native = GLib.Internal.NullableUtf8StringOwnedHandle.Create(reasonPhrase);
        WebKit.Internal.URISchemeResponse.SetStatus(this.Handle.DangerousGetHandle(), statusCode, reasonPhrase_Native);
    }
}
