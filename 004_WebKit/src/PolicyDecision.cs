using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using static WebKit.Internal.PolicyDecision;

namespace WebKit;

/// <summary>
/// Base interface for policy enforcement.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[GObject.Handle<WebKit.Internal.PolicyDecisionHandle>]
public class PolicyDecision : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    /// <summary>
    /// Not sealed. Derived decisions such as ResponsePolicyDecision pass their own handle here.
    /// </summary>
    protected internal PolicyDecision(Internal.PolicyDecisionHandle handle) : base(handle)
    {
    }
    
    [Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public PolicyDecision(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments)) { }
    
    [Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected PolicyDecision(GObject.CreationData data) : base(data) { }

    public static new PolicyDecision NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        // Creates a native object from construct properties. CreateInstance then swaps the
        // returned full reference for a toggle ref.
        return CreateInstance(GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments));
    }   
    
    /// <summary>
    /// Dereferences the given unmanaged memory and returns a new <see cref="PolicyDecision"/> with it.
    /// </summary>
    /// <param name="ptr">a pointer to the unmanaged memory</param>
    /// <param name="ownsHandle">Whether the generated instance should own the handle or not.</param>
    /// <returns>A new instance of <see cref="PolicyDecision"/>.</returns>
    public static new PolicyDecision NewFromPointer(IntPtr ptr, bool ownsHandle)
        => (PolicyDecision) GObject.Internal.InstanceWrapper.WrapHandle<PolicyDecision>(ptr, ownsHandle);

    /// <summary>
    /// The toggle ref is added before the creation reference is dropped, so the count never reaches
    /// zero while wrapping. Reversing the two calls could free the object first.
    /// </summary>
    private static PolicyDecision CreateInstance(IntPtr ptr)
    {
        var result = new PolicyDecision(new Internal.PolicyDecisionHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(result);
        GObject.Internal.Object.Unref(ptr);
        
        return result;
    }

    /// <summary>
    /// Legacy path. The toggle ref and unref are deferred to Setup, which runs once the base
    /// constructor has built the managed object.
    /// </summary>
    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        var handle = new Internal.PolicyDecisionHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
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

    public new static GObject.Type GetGType() => WebKit.Internal.PolicyDecision.GetGType();

    /// <summary>
    /// For pointers referenced elsewhere. The ownership flag is ignored and only a toggle ref is
    /// added, with no unref.
    /// </summary>
    static object GObject.InstanceFactory.Create(IntPtr ptr, bool _)
    {
        var result = new PolicyDecision(new Internal.PolicyDecisionHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(result);
        return result;
    }

    /// <summary>
    /// Starts a download for this policy decision.
    /// </summary>
    public void Download()
    {
        WebKit.Internal.PolicyDecision.Download(Handle.DangerousGetHandle());
    }

    /// <summary>
    /// Ignore this policy decision. <br />
    /// The action triggering this policy decision will not be continued any further.
    /// </summary>
    public void Ignore()
    {
        WebKit.Internal.PolicyDecision.Ignore(Handle.DangerousGetHandle());
    }

    /// <summary>
    /// Passes the raw pointer, which is valid only while Handle has not been disposed.
    /// </summary>
    public void Use()
    {
        WebKit.Internal.PolicyDecision.Use(Handle.DangerousGetHandle());
    }

    [Version("2.30")]
    public void UseWithPolicies(WebKit.WebsitePolicies policies)
    {
        // policies must be non-null, because its handle is read directly with no null check,
        // unlike RunDialog's parent.
        WebKit.Internal.PolicyDecision.UseWithPolicies(Handle.DangerousGetHandle(), policies.Handle.DangerousGetHandle());
    }
}
