/*
 * Wraps a native website policies object as a managed GObject.Object, reporting its GType and
 * building wrappers from raw pointers through the instance factory.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[GObject.Handle<Internal.WebsitePoliciesHandle>]
public class WebsitePolicies : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    protected internal WebsitePolicies(Internal.WebsitePoliciesHandle handle) : base(handle)
    {
    }

    public new static GObject.Type GetGType() => Internal.WebsitePolicies.GetGType();

    /// <summary>
    /// For pointers referenced elsewhere: only a toggle ref is added.
    /// </summary>
    static object GObject.InstanceFactory.Create(IntPtr ptr, bool _)
    {
        // The ownership flag is ignored, so the wrapper is built and registered the same way
        // whichever value the caller passes.
        var result = new WebsitePolicies(new Internal.WebsitePoliciesHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(result);
        return result;
    }
}
