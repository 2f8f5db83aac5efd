/*
 * Wraps a native user media permission request as a GObject object. The instance factory builds it
 * from a raw pointer and adds it to the instance cache.
 */
using System;
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[GObject.Handle<Internal.UserMediaPermissionRequestHandle>]
public class UserMediaPermissionRequest : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    protected internal UserMediaPermissionRequest(Internal.UserMediaPermissionRequestHandle handle) : base(handle)
    {
    }

    /// <summary>
    /// Forwards to the internal binding, whose type id is used when registering the class for
    /// wrapping.
    /// </summary>
    public new static GObject.Type GetGType() => Internal.UserMediaPermissionRequest.GetGType();

    /// <summary>
    /// For pointers referenced elsewhere: only a toggle ref is added.
    /// </summary>
    static object GObject.InstanceFactory.Create(IntPtr ptr, bool _)
    {
        // The ownership flag is ignored, so owned and borrowed pointers get the same kind of
        // handle.
        var result = new UserMediaPermissionRequest(new Internal.UserMediaPermissionRequestHandle(ptr));
        // Runs after construction, so the cached wrapper is the one returned.
        GObject.Internal.InstanceCache.AddToggleRef(result);
        return result;
    }
}
