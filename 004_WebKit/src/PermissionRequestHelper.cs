using System;
using System.Runtime.Versioning;
using static WebKit.Internal.PermissionRequest;

namespace WebKit;

/// <summary>
/// Interface for implementing permission requests.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class PermissionRequestHelper : GObject.Object, WebKit.PermissionRequest, GObject.GTypeProvider, GObject.InstanceFactory
{
    /// <summary>
    /// Wraps an existing handle without changing its reference count. Callers either add a toggle
    /// ref or go through NewFromPointer.
    /// </summary>
    internal PermissionRequestHelper(GObject.Internal.ObjectHandle handle) : base(handle) { }

    /// <summary>
    /// Dereferences the given unmanaged memory and returns a new <see cref="PermissionRequestHelper"/> with it.
    /// </summary>
    /// <param name="ptr">a pointer to the unmanaged memory</param>
    /// <param name="ownsHandle">Whether the generated instance should own the handle or not.</param>
    /// <returns>A new instance of <see cref="PermissionRequestHelper"/>.</returns>
    public static new PermissionRequestHelper NewFromPointer(IntPtr ptr, bool ownsHandle)
        => (PermissionRequestHelper) GObject.Internal.InstanceWrapper.WrapHandle<PermissionRequestHelper>(ptr, ownsHandle);

    /// <summary>
    /// The ownsHandle flag is ignored and no unref follows. The only reference this factory adds is
    /// the toggle ref, which ties the native object's lifetime to this wrapper.
    /// </summary>
    static object GObject.InstanceFactory.Create(IntPtr ptr, bool ownsHandle)
    {
        var result = new PermissionRequestHelper(new GObject.Internal.ObjectHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(result);
        return result;
    }

    public static new GObject.Type GetGType() => WebKit.Internal.PermissionRequest.GetGType();

    /// <summary>
    /// Allow the action that triggered the request.
    /// </summary>
    public void Allow()
    {
        // Passes the raw pointer, which is only valid while Handle has not been disposed.
        WebKit.Internal.PermissionRequest.Allow(Handle.DangerousGetHandle());
    }

    /// <summary>
    /// Deny the action that triggered the request.
    /// </summary>
    public void Deny()
    {
        WebKit.Internal.PermissionRequest.Deny(Handle.DangerousGetHandle());
    }
}
