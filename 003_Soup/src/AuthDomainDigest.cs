/*
 * Wraps a native digest authentication domain as a managed object that can be created along
 * several paths. NewWithProperties and the obsolete constructor both build the native object from
 * construct arguments, while NewFromPointer and the InstanceFactory hook wrap a pointer that
 * already exists. Each path registers the wrapper in the instance cache with a toggle reference.
 * EncodePassword and SetAuthCallback pass their arguments through to native calls, and AuthData
 * reads and writes the native "auth-data" property.
 */
using System;

namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.HandleAttribute<Soup.Internal.AuthDomainDigestHandle>]
public sealed class AuthDomainDigest : Soup.AuthDomain, GObject.GTypeProvider, GObject.InstanceFactory
{
    protected internal AuthDomainDigest(Soup.Internal.AuthDomainDigestHandle handle) : base(handle)
    {
    }

    [System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public AuthDomainDigest(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments)) { }

    ///<summary>This constructor is a workaround to keep legacy APIs alive. Do not use it.</summary>
    [System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected AuthDomainDigest(GObject.CreationData data) : base(data)
    {
    }

    public static new AuthDomainDigest NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        // GetGType supplies the native type, so the construct arguments are applied to this class
        // rather than to a base type. The pointer returned still carries the constructor's
        // reference, which CreateInstance then settles.
        var ptr = GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments);
        return CreateInstance(ptr);
    }

///<summary>
///<para>If the `HANDLE_OWNERSHIP` flag is used, `ptr` is owned by the instance and reused. This is more likely to be a bug so 
/// a warning is printed when this is used. For more information see the section "Handling native constructors"
/// in: https://gircore.github.io/docs/integration/natives</para>
///</summary>
    public static new AuthDomainDigest NewFromPointer(nint ptr, bool ownsHandle)
    {
        return (AuthDomainDigest) GObject.Internal.InstanceWrapper.WrapHandle<AuthDomainDigest>(ptr, ownsHandle);
    }


    /// <summary>
    /// Takes a pointer that holds one reference from a native constructor. The toggle reference is
    /// added first and the constructor's reference is dropped after it, so the native object is
    /// never left without a reference in between.
    /// </summary>
    private static AuthDomainDigest CreateInstance(nint ptr)
    {
        var handle = new Soup.Internal.AuthDomainDigestHandle(ptr);
        var instance = new AuthDomainDigest(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        GObject.Internal.Object.Unref(ptr);
    
        return instance;
    }

    /// <summary>
    /// Used by the obsolete constructor, which must hand base(data) a finished CreationData before
    /// any managed object exists. The toggle reference needs that object, so it goes into Setup and
    /// runs once the wrapper is built, keeping the same add-then-unref order as CreateInstance.
    /// </summary>
    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        var handle = new Soup.Internal.AuthDomainDigestHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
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

    public new static GObject.Type GetGType() => (GObject.Type)Soup.Internal.AuthDomainDigest.GetGType();
    /// <summary>
    /// Wraps a pointer for the generic wrapping machinery; it adds a toggle reference but, unlike
    /// CreateInstance, releases none.
    /// </summary>
    static object GObject.InstanceFactory.Create(nint ptr, bool ownedRef)
    {
        var handle = new Soup.Internal.AuthDomainDigestHandle(ptr);
        var obj = new global::Soup.AuthDomainDigest(handle);
        GObject.Internal.InstanceCache.AddToggleRef(obj);

        return obj;
    }
    /// <summary>
    /// Encode
    /// </summary>
    /// <param name="username">a username</param>
    /// <param name="realm">an auth realm</param>
    /// <param name="password">a password</param>
    /// <returns>the encoding of `password`.</returns>
    public static string EncodePassword(string username, string realm, string password)
    {
        // Each string becomes an owned native UTF-8 handle that the using declarations release
        // when the method returns, after the native call and the conversion to a managed string
        // are done.
        using var usernameOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(username);
        using var realmOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(realm);
        using var passwordOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(password);
        var result = Soup.Internal.AuthDomainDigest.EncodePassword(usernameOwnedHandle, realmOwnedHandle, passwordOwnedHandle);
            var stringResult = ((GLib.Internal.NonNullableUtf8StringHandle)result).ConvertToString();
        
        return stringResult;
    }

    /// <summary>
    /// Set Auth Callback
    /// </summary>
    /// <param name="callback">callback</param>
    public void SetAuthCallback(global::Soup.AuthDomainDigestAuthCallback callback)
    {
        // The wrapper keeps the managed delegate reachable and exposes a native callback plus a
        // DestroyNotify, so the native side can signal when it drops the callback. No user data is
        // passed, hence IntPtr.Zero.
        var callbackWrapped = new Soup.Internal.AuthDomainDigestAuthCallbackNotifiedHandler(callback);
        Soup.Internal.AuthDomainDigest.SetAuthCallback(Handle.DangerousGetHandle(), callbackWrapped.NativeCallback, IntPtr.Zero, callbackWrapped.DestroyNotify);
    }

    public new nint AuthData
    {
        get
        {
            return AuthDataPropertyDefinition.Get(this);
        }
        set
        {
            AuthDataPropertyDefinition.Set(this, value);
        }
    }

    /// <summary>
    /// Binds the native property named auth-data; AuthData passes the raw pointer value through
    /// unchanged in both directions.
    /// </summary>
    public static readonly GObject.Property<nint, Soup.AuthDomainDigest> AuthDataPropertyDefinition = new GObject.Property<nint, Soup.AuthDomainDigest>("auth-data", "AuthData");
}
