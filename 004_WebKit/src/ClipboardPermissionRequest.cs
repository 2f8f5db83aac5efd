/*
 * Wraps a native WebKit clipboard permission request so managed code can create it, wrap an
 * existing pointer, and answer it with Allow or Deny. Every creation path builds an Internal
 * handle around the native pointer and registers the wrapper in GObject.Internal.InstanceCache
 * through AddToggleRef. Paths that received a fresh native reference then release it with Unref.
 * ClipboardPermissionRequestClass is a separate holder for a class-struct handle, and its equality
 * and hash follow that handle.
 */
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[GObject.Handle<Internal.ClipboardPermissionRequestHandle>]
public sealed class ClipboardPermissionRequest : GObject.Object, PermissionRequest, GObject.GTypeProvider, GObject.InstanceFactory
{
    protected internal ClipboardPermissionRequest(Internal.ClipboardPermissionRequestHandle handle) : base(handle)
    {
    }

    [System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public ClipboardPermissionRequest(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments))
    {
    }

    [System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected ClipboardPermissionRequest(GObject.CreationData data) : base(data)
    {
    }

    public static ClipboardPermissionRequest NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        // NewWithProperties returns a new native object with a reference the caller owns;
        // CreateInstance registers the wrapper and then drops that reference.
        return CreateInstance(GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments));
    }

    public static ClipboardPermissionRequest NewFromPointer(nint ptr, bool ownsHandle)
    {
        return (ClipboardPermissionRequest) GObject.Internal.InstanceWrapper.WrapHandle<ClipboardPermissionRequest>(ptr, ownsHandle);
    }

    private static ClipboardPermissionRequest CreateInstance(nint ptr)
    {
        // The instance is registered before Unref, so the native object is never left without a
        // reference while the wrapper is being set up.
        var instance = new ClipboardPermissionRequest(new Internal.ClipboardPermissionRequestHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        GObject.Internal.Object.Unref(ptr);
        return instance;
    }

    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        // This runs as the argument of the this(...) chain, before the wrapper exists, so only the
        // native object is created here. The cache registration and Unref, which need the wrapper,
        // are deferred into Setup, which receives it.
        var handle = new Internal.ClipboardPermissionRequestHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
        return new GObject.CreationData
        {
            Handle = handle,
            Setup = obj =>
            {
                GObject.Internal.InstanceCache.AddToggleRef(obj);
                GObject.Internal.Object.Unref(obj.Handle.DangerousGetHandle());
            }
        };
    }

    public static GObject.Type GetGType()
    {
        return (GObject.Type) Internal.ClipboardPermissionRequest.GetGType();
    }

    static object GObject.InstanceFactory.Create(nint ptr, bool ownsHandle)
    {
        // Unlike CreateInstance, this factory path calls no Unref, so whatever reference the
        // pointer carried stays with the native object.
        var instance = new ClipboardPermissionRequest(new Internal.ClipboardPermissionRequestHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        return instance;
    }

    public void Allow()
    {
        // Allow and Deny go through Internal.PermissionRequest rather than a clipboard-specific
        // call, acting on this object's native handle as the PermissionRequest interface.
        Internal.PermissionRequest.Allow(Handle.DangerousGetHandle());
    }

    public void Deny()
    {
        Internal.PermissionRequest.Deny(Handle.DangerousGetHandle());
    }
}

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class ClipboardPermissionRequestClass
{
    public Internal.ClipboardPermissionRequestClassOwnedHandle Handle { get; }

    public ClipboardPermissionRequestClass(Internal.ClipboardPermissionRequestClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public ClipboardPermissionRequestClass() : this(Internal.ClipboardPermissionRequestClassOwnedHandle.Create())
    {
    }

    public bool Equals(ClipboardPermissionRequestClass other)
    {
        if (other is null)
            return false;

        if (ReferenceEquals(this, other))
            return true;

        // Distinct wrapper objects are equal when their handles compare equal; GetHashCode uses
        // the same handle, so equal objects hash alike.
        return Handle.Equals(other.Handle);
    }

    public override bool Equals(object obj)
    {
        return ReferenceEquals(this, obj) || obj is ClipboardPermissionRequestClass other && Equals(other);
    }

    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }
}
