using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using static WebKit.Internal.ResponsePolicyDecision;

namespace WebKit;

/// <summary>
/// Policy decisions for navigation or subframe responses.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[GObject.Handle<WebKit.Internal.ResponsePolicyDecisionHandle>]
public sealed class ResponsePolicyDecision : PolicyDecision, GObject.GTypeProvider, GObject.InstanceFactory
{
    /// <summary>
    /// The derived handle goes to the base constructor as it is, so the base methods work on the
    /// same native pointer.
    /// </summary>
    protected internal ResponsePolicyDecision(Internal.ResponsePolicyDecisionHandle handle) : base(handle)
    {
    }
    
    [Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public ResponsePolicyDecision(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments)) { }
    
    [Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected ResponsePolicyDecision(GObject.CreationData data) : base(data) { }

    /// <summary>
    /// Creates a native object from construct properties. CreateInstance swaps the returned full
    /// reference for a toggle ref.
    /// </summary>
    public static new ResponsePolicyDecision NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        return CreateInstance(GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments));
    }   
    
    /// <summary>
    /// Dereferences the given unmanaged memory and returns a new <see cref="ResponsePolicyDecision"/> with it.
    /// </summary>
    /// <param name="ptr">a pointer to the unmanaged memory</param>
    /// <param name="ownsHandle">Whether the generated instance should own the handle or not.</param>
    /// <returns>A new instance of <see cref="ResponsePolicyDecision"/>.</returns>
    public static new ResponsePolicyDecision NewFromPointer(IntPtr ptr, bool ownsHandle)
        => (ResponsePolicyDecision) GObject.Internal.InstanceWrapper.WrapHandle<ResponsePolicyDecision>(ptr, ownsHandle);

    /// <summary>
    /// The toggle ref comes before the unref, so the object stays referenced throughout. Reversing
    /// the two could free it before it is wrapped.
    /// </summary>
    private static ResponsePolicyDecision CreateInstance(IntPtr ptr)
    {
        var result = new ResponsePolicyDecision(new Internal.ResponsePolicyDecisionHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(result);
        GObject.Internal.Object.Unref(ptr);
        
        return result;
    }

    /// <summary>
    /// Legacy path. The toggle ref and unref are deferred to Setup, which runs once the managed
    /// object exists.
    /// </summary>
    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        var handle = new Internal.ResponsePolicyDecisionHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
        return new GObject.CreationData
        {
            Handle = handle,
            Setup = static obj =>
            {
                GObject.Internal.InstanceCache.AddToggleRef(obj);
                GObject.Internal.Object.Unref(obj.Handle.DangerousGetHandle());
            }
        };
    }

    public new static GObject.Type GetGType() => WebKit.Internal.ResponsePolicyDecision.GetGType();

    /// <summary>
    /// For pointers referenced elsewhere. The ownership flag is ignored and no unref follows.
    /// </summary>
    static object GObject.InstanceFactory.Create(IntPtr ptr, bool _)
    {
        var result = new ResponsePolicyDecision(new Internal.ResponsePolicyDecisionHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(result);
        return result;
    }

    public WebKit.URIRequest GetRequest()
    {
        var result = WebKit.Internal.ResponsePolicyDecision.GetRequest(Handle.DangerousGetHandle());

        // Wrapped with ownsHandle false, so the decision keeps its reference to the request.
        return (WebKit.URIRequest) GObject.Internal.InstanceWrapper.WrapHandle<WebKit.URIRequest>(result, false);
    }

    public WebKit.URIResponse GetResponse()
    {
        var result = WebKit.Internal.ResponsePolicyDecision.GetResponse(Handle.DangerousGetHandle());

        // Wrapped with ownsHandle false, as with GetRequest.
        return (WebKit.URIResponse) GObject.Internal.InstanceWrapper.WrapHandle<WebKit.URIResponse>(result, false);
    }

    /// <summary>
    /// Gets whether the response is for the main resource of the main frame.
    /// </summary>
    /// <returns>`true` if the response is for the main resource of the main frame, or `false` otherwise.</returns>
    [Version("2.40")]
    public bool IsMainFrameMainResource()
    {
        var result = WebKit.Internal.ResponsePolicyDecision.IsMainFrameMainResource(Handle.DangerousGetHandle());

        return result;
    }

    /// <summary>
    /// Check is the main resource will be displayed by the view.
    /// </summary>
    /// <returns>true if can show the resource of the response, or false otherwise.</returns>
    [Version("2.4")]
    public bool IsMimeTypeSupported()
    {
        var result = WebKit.Internal.ResponsePolicyDecision.IsMimeTypeSupported(Handle.DangerousGetHandle());

        return result;
    }


    /// <summary>
    /// Request and Response are read-only and read through the GObject property system, separately
    /// from GetRequest and GetResponse.
    /// </summary>
    public static readonly GObject.Property<WebKit.URIRequest, ResponsePolicyDecision> RequestPropertyDefinition = new GObject.Property<WebKit.URIRequest, ResponsePolicyDecision>("request", "Request");

    public WebKit.URIRequest Request { get => RequestPropertyDefinition.Get(this); }
    public static readonly GObject.Property<WebKit.URIResponse, ResponsePolicyDecision> ResponsePropertyDefinition = new GObject.Property<WebKit.URIResponse, ResponsePolicyDecision>("response", "Response");

    public WebKit.URIResponse Response { get => ResponsePropertyDefinition.Get(this); }
}
