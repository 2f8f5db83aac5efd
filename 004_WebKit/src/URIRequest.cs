using System;

namespace WebKit;

/// <summary>
/// <para>
/// #WebKitURIRequest represents a URI request.
/// </para>
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.Handle<WebKit.Internal.URIRequestHandle>]
public sealed class URIRequest : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    /// <summary>
    /// Only binds an existing handle and adds no reference. CreateInstance, CreateLegacy and the
    /// factory do the reference steps.
    /// </summary>
    protected internal URIRequest(WebKit.Internal.URIRequestHandle handle) : base(handle)
    {
    }
    [Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public URIRequest(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments))
    {
    }
    [Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected URIRequest(GObject.CreationData data) : base(data)
    {
    }
    /// <summary>
    /// The GType is always that of URIRequest, so every argument must name a property of that type.
    /// </summary>
    public static WebKit.URIRequest NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        var constructed = GObject.Internal.Object.NewWithProperties(WebKit.URIRequest.GetGType(), constructArguments);
        return WebKit.URIRequest.CreateInstance(constructed);
    }
    /// <summary>
    /// Transfers ownership of ptr to the caller, disables the finalizer on owned handles.
    /// </summary>
    /// <param name="ptr"></param>
    /// <param name="ownsHandle">False for owned wrappers, true for unowned wrappers</param>
    public static WebKit.URIRequest NewFromPointer(nint ptr, bool ownsHandle) => (WebKit.URIRequest) GObject.Internal.InstanceWrapper.WrapHandle<WebKit.URIRequest>(ptr, ownsHandle);
    /// <summary>
    /// Creates a new #WebKitURIRequest for the given URI.
    /// </summary>
    /// <param name="uri">an URI</param>
    /// <returns>a new #WebKitURIRequest</returns>
    public static WebKit.URIRequest New(string uri)
    {
        // The UTF-8 buffer lives only until New returns. It is disposed once the native
        // constructor has come back.
        using var uri_Native = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(uri);
        var constructed = WebKit.Internal.URIRequest.New(uri_Native);
        return WebKit.URIRequest.CreateInstance(constructed);
    }
    /// <summary>
    /// The pointer comes from a constructor and carries one reference. AddToggleRef takes its own
    /// reference through the cache, and the construction reference is dropped only after that.
    /// Without the Unref the native object would outlive every wrapper. Swapping the two steps
    /// could free the object before the cache holds it.
    /// </summary>
    private static WebKit.URIRequest CreateInstance(System.IntPtr ptr)
    {
        var handle = new WebKit.Internal.URIRequestHandle(ptr);
        WebKit.URIRequest instance = new WebKit.URIRequest(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        GObject.Internal.Object.Unref(ptr);
        return instance;
    }
    /// <summary>
    /// Same reference steps as CreateInstance, but they run in Setup. Setup receives the wrapper
    /// once the base constructor has bound the handle, which the cache needs first.
    /// </summary>
    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        var handle = new WebKit.Internal.URIRequestHandle(GObject.Internal.Object.NewWithProperties(WebKit.URIRequest.GetGType(), arguments));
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
        return (GObject.Type) WebKit.Internal.URIRequest.GetGType();
    }
    /// <summary>
    /// Only a toggle reference is added here. No reference is dropped, unlike CreateInstance.
    /// </summary>
    static object GObject.InstanceFactory.Create(System.IntPtr ptr, bool ownsHandle)
    {
        var handle = new WebKit.Internal.URIRequestHandle(ptr);
        WebKit.URIRequest instance = new WebKit.URIRequest(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        return instance;
    }
    /// <summary>
    /// Gets the HTTP headers of the request.
    /// <para>
    ///  In the case of a WebKitWebView load, the HTTP headers
    ///  will only be included in the #WebKitURIRequest instance of the
    ///  #WebKitWebView::resource-request-starting signal emission.
    /// </para>
    /// <para>
    ///  For HTTP requests the #SoupMessageHeaders contain the HTTP headers
    ///  that will be sent to the server.
    /// </para>
    /// <para>
    ///  For other protocol types #SoupMessageHeaders might be %NULL.
    /// </para>
    /// </summary>
    /// <returns>A #SoupMessageHeaders, or %NULL.</returns>
    public Soup.MessageHeaders GetHttpHeaders()
    {
        var __result = WebKit.Internal.URIRequest.GetHttpHeaders(this.Handle.DangerousGetHandle());
        return new Soup.MessageHeaders(__result.OwnedCopy());
    }
    /// <summary>
    /// Gets the HTTP method with which the request is made.
    /// </summary>
    /// <returns>The HTTP method of @request, or %NULL if not a HTTP request.</returns>
    [global::GLib.Version("2.12")]
    public string GetHttpMethod()
    {
        var __result = WebKit.Internal.URIRequest.GetHttpMethod(this.Handle.DangerousGetHandle());
        return ((GLib.Internal.NonNullableUtf8StringHandle) __result).ConvertToString();
    }
    /// <summary>
    /// Gets the URI to which @request points.
    /// </summary>
    /// <returns>The URI of @request.</returns>
    public string GetUri()
    {
        var __result = WebKit.Internal.URIRequest.GetUri(this.Handle.DangerousGetHandle());
        return ((GLib.Internal.NonNullableUtf8StringHandle) __result).ConvertToString();
    }
    /// <summary>
    /// Sets the URI to which @request points.
    ///
    /// Note that setting the URI of an existing (and active) request will have undefined effects.
    /// </summary>
    /// <param name="uri">URI</param>
    public void SetUri(string uri)
    {
        // The native copy of uri is released when SetUri returns.
        using var uri_Native = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(uri);
        WebKit.Internal.URIRequest.SetUri(this.Handle.DangerousGetHandle(), uri_Native);
    }
    /// <summary>
    /// The URI to which the #WebKitURIRequest points
    /// </summary>
    public string Uri
    {
        // Goes through the GObject "uri" property, while GetUri and SetUri call the native
        // accessors directly.
        get => WebKit.URIRequest.UriPropertyDefinition.Get(this);
        set => WebKit.URIRequest.UriPropertyDefinition.Set(this, value);
    }
    /// <summary>
    /// Maps the native property name "uri" to the managed name "Uri".
    /// </summary>
    public static readonly GObject.Property<string, WebKit.URIRequest> UriPropertyDefinition = new GObject.Property<string, WebKit.URIRequest>("uri", "Uri");
}
