using System;

namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.HandleAttribute<Soup.Internal.AuthManagerHandle>]
public sealed class AuthManager : GObject.Object, Soup.SessionFeature, GObject.NativeObject, GObject.GTypeProvider, System.IDisposable, GObject.InstanceFactory
{
    /// <summary>
    /// Wraps an existing handle and leaves its reference count alone. The caller decides how that
    /// reference is owned.
    /// </summary>
    protected internal AuthManager(Soup.Internal.AuthManagerHandle handle) : base(handle)
    {
    }

    [System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public AuthManager(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments)) { }

    ///<summary>This constructor is a workaround to keep legacy APIs alive. Do not use it.</summary>
    [System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected AuthManager(GObject.CreationData data) : base(data)
    {
    }

    public static new AuthManager NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        var ptr = GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments);
        return CreateInstance(ptr);
    }

///<summary>
///<para>If the `HANDLE_OWNERSHIP` flag is used, `ptr` is owned by the instance and reused. This is more likely to be a bug so 
/// a warning is printed when this is used. For more information see the section "Handling native constructors"
/// in: https://gircore.github.io/docs/integration/natives</para>
///</summary>
    public static new AuthManager NewFromPointer(nint ptr, bool ownsHandle)
    {
        return (AuthManager) GObject.Internal.InstanceWrapper.WrapHandle<AuthManager>(ptr, ownsHandle);
    }


    /// <summary>
    /// Wraps a freshly constructed pointer. The toggle reference must be added before the
    /// construction reference is dropped, or the object could be freed mid-wrap.
    /// </summary>
    private static AuthManager CreateInstance(nint ptr)
    {
        var handle = new Soup.Internal.AuthManagerHandle(ptr);
        var instance = new AuthManager(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        // After this, the toggle reference alone keeps the native object alive, tying its lifetime
        // to the wrapper.
        GObject.Internal.Object.Unref(ptr);
    
        return instance;
    }

    /// <summary>
    /// The wrapper does not exist yet when this data is built, so the reference bookkeeping runs
    /// later in Setup.
    /// </summary>
    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        var handle = new Soup.Internal.AuthManagerHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
        var data = new GObject.CreationData()
        {
            Handle = handle,
            Setup = obj =>
            {
                GObject.Internal.InstanceCache.AddToggleRef(obj);
                GObject.Internal.Object.Unref(obj.Handle.DangerousGetHandle());
            }
        };
        
        return data;
    }

    public new static GObject.Type GetGType() => (GObject.Type)Soup.Internal.AuthManager.GetGType();
    /// <summary>
    /// Unlike CreateInstance, no reference is dropped after the toggle reference is added.
    /// </summary>
    static object GObject.InstanceFactory.Create(nint ptr, bool ownedRef)
    {
        var handle = new Soup.Internal.AuthManagerHandle(ptr);
        var obj = new global::Soup.AuthManager(handle);
        GObject.Internal.InstanceCache.AddToggleRef(obj);

        return obj;
    }
    /// <summary>
    /// Clear Cached Credentials
    /// </summary>
    public void ClearCachedCredentials()
    {
        Soup.Internal.AuthManager.ClearCachedCredentials(Handle.DangerousGetHandle());
    }

    /// <summary>
    /// Use Auth
    /// </summary>
    /// <param name="uri">a #GUri</param>
    /// <param name="auth">the #SoupAuth to use for requests under `uri`</param>
    public void UseAuth(GLib.Uri uri, Soup.Auth auth)
    {
        // The uri is passed as its handle, and auth as its raw pointer. Both wrappers must stay
        // alive until the call returns.
        Soup.Internal.AuthManager.UseAuth(Handle.DangerousGetHandle(), uri.Handle, auth.Handle.DangerousGetHandle());
    }

}
