using System;

namespace WebKit;

/// <summary>
/// <para>
/// #WebKitURIResponse represents a URI response.
///
/// </para>
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.Handle<WebKit.Internal.URIResponseHandle>]
public sealed class URIResponse : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    /// <summary>
    /// Only binds an existing handle. The reference steps happen in CreateInstance, CreateLegacy
    /// and the factory.
    /// </summary>
    protected internal URIResponse(WebKit.Internal.URIResponseHandle handle) : base(handle)
    {
    }
    [Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public URIResponse(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments))
    {
    }
    [Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected URIResponse(GObject.CreationData data) : base(data)
    {
    }
    public static WebKit.URIResponse NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        var constructed = GObject.Internal.Object.NewWithProperties(WebKit.URIResponse.GetGType(), constructArguments);
        return WebKit.URIResponse.CreateInstance(constructed);
    }
    /// <summary>
    /// Transfers ownership of ptr to the caller, disables the finalizer on owned handles.
    /// </summary>
    /// <param name="ptr"></param>
    /// <param name="ownsHandle">False for owned wrappers, true for unowned wrappers</param>
    public static WebKit.URIResponse NewFromPointer(nint ptr, bool ownsHandle) => (WebKit.URIResponse) GObject.Internal.InstanceWrapper.WrapHandle<WebKit.URIResponse>(ptr, ownsHandle);
    /// <summary>
    /// The constructed pointer brings one reference. The toggle reference added by the cache
    /// replaces it, so it is dropped only after AddToggleRef has run.
    /// </summary>
    private static WebKit.URIResponse CreateInstance(System.IntPtr ptr)
    {
        var handle = new WebKit.Internal.URIResponseHandle(ptr);
        WebKit.URIResponse instance = new WebKit.URIResponse(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        GObject.Internal.Object.Unref(ptr);
        return instance;
    }
    /// <summary>
    /// Same steps as CreateInstance, deferred to Setup so they act on the wrapper after the base
    /// constructor has bound the handle.
    /// </summary>
    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        var handle = new WebKit.Internal.URIResponseHandle(GObject.Internal.Object.NewWithProperties(WebKit.URIResponse.GetGType(), arguments));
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
        return (GObject.Type) WebKit.Internal.URIResponse.GetGType();
    }
    /// <summary>
    /// Adds a toggle reference but drops none, unlike CreateInstance.
    /// </summary>
    static object GObject.InstanceFactory.Create(System.IntPtr ptr, bool ownsHandle)
    {
        var handle = new WebKit.Internal.URIResponseHandle(ptr);
        WebKit.URIResponse instance = new WebKit.URIResponse(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        return instance;
    }
    /// <summary>
    /// Gets the expected content length of the @response,
    /// or 0 if it is not known.
    /// </summary>
    /// <returns>the expected length of @response, or 0</returns>
    public ulong GetContentLength()
    {
        // The length is unsigned, so there is no negative sentinel. A result of 0 may mean the
        // length is not known, so it does not prove an empty body.
        var __result = WebKit.Internal.URIResponse.GetContentLength(this.Handle.DangerousGetHandle());
        return __result;
    }
    /// <summary>
    /// Gets the HTTP headers of the response.
    /// <para>
    ///  For HTTP and HTTPS responses the #SoupMessageHeaders contain
    ///  the response HTTP headers.
    ///
    /// </para>
    /// <para>
    ///  For other protocols the return value may be %NULL.
    /// </para>
    /// </summary>
    /// <returns>a #SoupMessageHeaders</returns>
    [global::GLib.Version("2.6")]
    public Soup.MessageHeaders GetHttpHeaders()
    {
        var __result = WebKit.Internal.URIResponse.GetHttpHeaders(this.Handle.DangerousGetHandle());
        return new Soup.MessageHeaders(__result.OwnedCopy());
    }
    /// <summary>
    /// Gets the MIME type of @response.
    /// </summary>
    /// <returns>the MIME type of @response.</returns>
    public string GetMimeType()
    {
        var __result = WebKit.Internal.URIResponse.GetMimeType(this.Handle.DangerousGetHandle());
        return ((GLib.Internal.NonNullableUtf8StringHandle) __result).ConvertToString();
    }
    /// <summary>
    /// Gets the HTTP status code for @response, as an unsigned integer.
    /// </summary>
    /// <returns>HTTP status code from response.</returns>
    public uint GetStatusCode()
    {
        // Returned as an unsigned integer, e.g. 200 or 404, with no conversion to an enum.
        var __result = WebKit.Internal.URIResponse.GetStatusCode(this.Handle.DangerousGetHandle());
        return __result;
    }
    /// <summary>
    /// Gets the suggested destination filename for @response, which
    /// may be used, for example, when downloading a file.
    /// </summary>
    /// <returns>The suggested filename for saving this response to disk.</returns>
    public string GetSuggestedFilename()
    {
        var __result = WebKit.Internal.URIResponse.GetSuggestedFilename(this.Handle.DangerousGetHandle());
        return ((GLib.Internal.NonNullableUtf8StringHandle) __result).ConvertToString();
    }
    /// <summary>
    /// Gets the URI to which @response points.
    /// </summary>
    /// <returns>The URI to which @response points.</returns>
    public string GetUri()
    {
        var __result = WebKit.Internal.URIResponse.GetUri(this.Handle.DangerousGetHandle());
        return ((GLib.Internal.NonNullableUtf8StringHandle) __result).ConvertToString();
    }
    /// <summary>
    /// The expected content length
    /// </summary>
    public ulong ContentLength
    {
        get
        {
            // Calls the native getter directly rather than ContentLengthPropertyDefinition. That
            // definition is still kept for property lookups by name.
            return WebKit.Internal.URIResponse.GetContentLength(Handle.DangerousGetHandle());
        }
    }
    /// <summary>
    /// The HTTP headers of the response.
    /// </summary>
    public Soup.MessageHeaders HttpHeaders
    {
        // Reads through the "http-headers" property, while GetHttpHeaders calls the native getter.
        get => WebKit.URIResponse.HttpHeadersPropertyDefinition.Get(this);
    }
    /// <summary>
    /// The MIME type of the response
    /// </summary>
    public string MimeType
    {
        get => WebKit.URIResponse.MimeTypePropertyDefinition.Get(this);
    }
    /// <summary>
    /// The HTTP status code of the URI response
    /// </summary>
    public uint StatusCode
    {
        get
        {
            // Like ContentLength, this reads the native getter directly instead of going through
            // StatusCodePropertyDefinition.
            return WebKit.Internal.URIResponse.GetStatusCode(Handle.DangerousGetHandle());
        }
    }
    /// <summary>
    /// The suggested filename for the URI response
    /// </summary>
    public string SuggestedFilename
    {
        get => WebKit.URIResponse.SuggestedFilenamePropertyDefinition.Get(this);
    }
    /// <summary>
    /// The URI to which the #WebKitURIResponse points
    /// </summary>
    public string Uri
    {
        get => WebKit.URIResponse.UriPropertyDefinition.Get(this);
    }
    /// <summary>
    /// The first argument is the GObject property name in dashed form and the second the managed
    /// name. Both must match the native property exactly, e.g. "content-length" for ContentLength.
    /// </summary>
    public static readonly GObject.Property<ulong, WebKit.URIResponse> ContentLengthPropertyDefinition = new GObject.Property<ulong, WebKit.URIResponse>("content-length", "ContentLength");
    public static readonly GObject.Property<Soup.MessageHeaders, WebKit.URIResponse> HttpHeadersPropertyDefinition = new GObject.Property<Soup.MessageHeaders, WebKit.URIResponse>("http-headers", "HttpHeaders");
    public static readonly GObject.Property<string, WebKit.URIResponse> MimeTypePropertyDefinition = new GObject.Property<string, WebKit.URIResponse>("mime-type", "MimeType");
    public static readonly GObject.Property<uint, WebKit.URIResponse> StatusCodePropertyDefinition = new GObject.Property<uint, WebKit.URIResponse>("status-code", "StatusCode");
    public static readonly GObject.Property<string, WebKit.URIResponse> SuggestedFilenamePropertyDefinition = new GObject.Property<string, WebKit.URIResponse>("suggested-filename", "SuggestedFilename");
    public static readonly GObject.Property<string, WebKit.URIResponse> UriPropertyDefinition = new GObject.Property<string, WebKit.URIResponse>("uri", "Uri");
}
