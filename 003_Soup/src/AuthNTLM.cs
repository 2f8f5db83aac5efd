using System;

namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.HandleAttribute<Soup.Internal.AuthNTLMHandle>]
public sealed class AuthNTLM : Soup.Auth, GObject.GTypeProvider, GObject.InstanceFactory
{
    /// <summary>
    /// Wraps an existing handle and leaves its reference count alone. The caller decides how that
    /// reference is owned.
    /// </summary>
    protected internal AuthNTLM(Soup.Internal.AuthNTLMHandle handle) : base(handle)
    {
    }

    [System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public AuthNTLM(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments)) { }

    ///<summary>This constructor is a workaround to keep legacy APIs alive. Do not use it.</summary>
    [System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected AuthNTLM(GObject.CreationData data) : base(data)
    {
    }

    public static new AuthNTLM NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        var ptr = GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments);
        return CreateInstance(ptr);
    }

///<summary>
///<para>If the `HANDLE_OWNERSHIP` flag is used, `ptr` is owned by the instance and reused. This is more likely to be a bug so 
/// a warning is printed when this is used. For more information see the section "Handling native constructors"
/// in: https://gircore.github.io/docs/integration/natives</para>
///</summary>
    public static new AuthNTLM NewFromPointer(nint ptr, bool ownsHandle)
    {
        return (AuthNTLM) GObject.Internal.InstanceWrapper.WrapHandle<AuthNTLM>(ptr, ownsHandle);
    }


    /// <summary>
    /// Wraps a freshly constructed pointer. Toggle reference first, then unref; reversed, the
    /// native object could be freed before the wrapper holds it.
    /// </summary>
    private static AuthNTLM CreateInstance(nint ptr)
    {
        var handle = new Soup.Internal.AuthNTLMHandle(ptr);
        var instance = new AuthNTLM(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        // Leaves the toggle reference as the one keeping the object alive.
        GObject.Internal.Object.Unref(ptr);
    
        return instance;
    }

    /// <summary>
    /// The reference bookkeeping is deferred to Setup, since the wrapper is built only after this
    /// returns.
    /// </summary>
    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        var handle = new Soup.Internal.AuthNTLMHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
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

    public new static GObject.Type GetGType() => (GObject.Type)Soup.Internal.AuthNTLM.GetGType();
    /// <summary>
    /// Unlike CreateInstance, no reference is dropped after the toggle reference is added.
    /// </summary>
    static object GObject.InstanceFactory.Create(nint ptr, bool ownedRef)
    {
        var handle = new Soup.Internal.AuthNTLMHandle(ptr);
        var obj = new global::Soup.AuthNTLM(handle);
        GObject.Internal.InstanceCache.AddToggleRef(obj);

        return obj;
    }
}
