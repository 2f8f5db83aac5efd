using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using static WebKit.Internal.PermissionRequest;

namespace WebKit;

/// <summary>
/// Class that represents a permission request for using the pointer lock feature.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[GObject.Handle<WebKit.Internal.PointerLockPermissionRequestHandle>]
public sealed class PointerLockPermissionRequest : GObject.Object, WebKit.PermissionRequest, GObject.GTypeProvider, GObject.InstanceFactory
{
    /// <summary>
    /// Wraps an existing handle without changing its reference count. The factories below decide
    /// whether to add a toggle ref, an unref, or both.
    /// </summary>
    protected internal PointerLockPermissionRequest(Internal.PointerLockPermissionRequestHandle handle) : base(handle)
    {
    }
    
    [Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public PointerLockPermissionRequest(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments)) { }
    
    [Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected PointerLockPermissionRequest(GObject.CreationData data) : base(data) { }

    /// <summary>
    /// Creates a native object from the given construct properties. The full reference it returns
    /// is handed to CreateInstance.
    /// </summary>
    public static new PointerLockPermissionRequest NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        return CreateInstance(GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments));
    }   
    
    /// <summary>
    /// Dereferences the given unmanaged memory and returns a new <see cref="PointerLockPermissionRequest"/> with it.
    /// </summary>
    /// <param name="ptr">a pointer to the unmanaged memory</param>
    /// <param name="ownsHandle">Whether the generated instance should own the handle or not.</param>
    /// <returns>A new instance of <see cref="PointerLockPermissionRequest"/>.</returns>
    public static new PointerLockPermissionRequest NewFromPointer(IntPtr ptr, bool ownsHandle)
        => (PointerLockPermissionRequest) GObject.Internal.InstanceWrapper.WrapHandle<PointerLockPermissionRequest>(ptr, ownsHandle);

    /// <summary>
    /// For pointers that arrive with a full reference. The toggle ref is added first, then the
    /// creation reference is dropped, leaving the toggle ref as the wrapper's hold. Doing the unref
    /// first could drop the count to zero and free the object before it is wrapped.
    /// </summary>
    private static PointerLockPermissionRequest CreateInstance(IntPtr ptr)
    {
        var result = new PointerLockPermissionRequest(new Internal.PointerLockPermissionRequestHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(result);
        GObject.Internal.Object.Unref(ptr);
        
        return result;
    }

    /// <summary>
    /// Legacy path. The native object is created here, but the toggle ref and unref run in Setup,
    /// after the base constructor has built the managed object, in the same order as
    /// CreateInstance.
    /// </summary>
    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        var handle = new Internal.PointerLockPermissionRequestHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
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

    public static new GObject.Type GetGType() => WebKit.Internal.PointerLockPermissionRequest.GetGType();

    /// <summary>
    /// For pointers whose reference is held elsewhere. The ownership flag is ignored and no unref
    /// follows.
    /// </summary>
    static object GObject.InstanceFactory.Create(IntPtr ptr, bool _)
    {
        var result = new PointerLockPermissionRequest(new Internal.PointerLockPermissionRequestHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(result);
        return result;
    }

    /// <summary>
    /// Allow the action that triggered the request.
    /// </summary>
    public void Allow()
    {
        // Allow and Deny go through the shared PermissionRequest binding, since they belong to the
        // interface rather than this type.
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
