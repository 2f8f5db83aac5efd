/*
 * Wraps a native media key system permission request as a GObject object. Instances come from the
 * instance factory, which builds one from a raw pointer and registers it in the instance cache.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[GObject.Handle<Internal.MediaKeySystemPermissionRequestHandle>]
public class MediaKeySystemPermissionRequest : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    protected internal MediaKeySystemPermissionRequest(Internal.MediaKeySystemPermissionRequestHandle handle) : base(handle)
    {
    }

    public new static GObject.Type GetGType() => Internal.MediaKeySystemPermissionRequest.GetGType();

    /// <summary>
    /// For pointers referenced elsewhere: only a toggle ref is added.
    /// </summary>
    static object GObject.InstanceFactory.Create(IntPtr ptr, bool _)
    {
        // The ownership flag is ignored, so the handle is built the same way whether or not the
        // caller owned the pointer.
        var result = new MediaKeySystemPermissionRequest(new Internal.MediaKeySystemPermissionRequestHandle(ptr));
        // Registration follows construction, so the cache holds the same wrapper that is returned.
        GObject.Internal.InstanceCache.AddToggleRef(result);
        return result;
    }
}
