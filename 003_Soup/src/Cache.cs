using System;

namespace Soup;

/// <summary>
/// Unlike the other wrappers in this set, this class is not sealed. That is why its handle and
/// legacy constructors are reachable from subclasses.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.HandleAttribute<Soup.Internal.CacheHandle>]
public class Cache : GObject.Object, Soup.SessionFeature, GObject.NativeObject, GObject.GTypeProvider, System.IDisposable, GObject.InstanceFactory
{
    /// <summary>
    /// Wraps an existing handle and leaves its reference count alone. The caller decides how that
    /// reference is owned.
    /// </summary>
    protected internal Cache(Soup.Internal.CacheHandle handle) : base(handle)
    {
    }

    [System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public Cache(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments)) { }

    ///<summary>This constructor is a workaround to keep legacy APIs alive. Do not use it.</summary>
    [System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected Cache(GObject.CreationData data) : base(data)
    {
    }

    public static new Cache NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        var ptr = GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments);
        return CreateInstance(ptr);
    }

///<summary>
///<para>If the `HANDLE_OWNERSHIP` flag is used, `ptr` is owned by the instance and reused. This is more likely to be a bug so 
/// a warning is printed when this is used. For more information see the section "Handling native constructors"
/// in: https://gircore.github.io/docs/integration/natives</para>
///</summary>
    public static new Cache NewFromPointer(nint ptr, bool ownsHandle)
    {
        return (Cache) GObject.Internal.InstanceWrapper.WrapHandle<Cache>(ptr, ownsHandle);
    }


    /// <summary>
    /// New
    /// </summary>
    /// <param name="cacheDir">the directory to store the cache, or %NULL</param>
    /// <param name="cacheType">the type of the cache</param>
    /// <returns>a new #SoupCache</returns>
    public static Cache New(string? cacheDir, Soup.CacheType cacheType)
    {
        using var cacheDirOwnedHandle = GLib.Internal.NullableUtf8StringOwnedHandle.Create(cacheDir);
        var result = Soup.Internal.Cache.New(cacheDirOwnedHandle, cacheType);
        // The native constructor's reference is consumed by CreateInstance, the same path
        // NewWithProperties uses.
        return CreateInstance(result);
    }

    /// <summary>
    /// Toggle reference first, then unref, so the object is never left without a reference while
    /// being wrapped.
    /// </summary>
    private static Cache CreateInstance(nint ptr)
    {
        var handle = new Soup.Internal.CacheHandle(ptr);
        var instance = new Cache(handle);
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        // After this, the managed wrapper controls the native object's lifetime through the toggle
        // reference.
        GObject.Internal.Object.Unref(ptr);
    
        return instance;
    }

    /// <summary>
    /// The reference bookkeeping runs in Setup, because the wrapper only exists after this data is
    /// returned.
    /// </summary>
    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        var handle = new Soup.Internal.CacheHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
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

    public new static GObject.Type GetGType() => (GObject.Type)Soup.Internal.Cache.GetGType();
    /// <summary>
    /// Unlike CreateInstance, no reference is dropped after the toggle reference is added.
    /// </summary>
    static object GObject.InstanceFactory.Create(nint ptr, bool ownedRef)
    {
        var handle = new Soup.Internal.CacheHandle(ptr);
        var obj = new global::Soup.Cache(handle);
        GObject.Internal.InstanceCache.AddToggleRef(obj);

        return obj;
    }
    /// <summary>
    /// Clear
    /// </summary>
    public void Clear()
    {
        Soup.Internal.Cache.Clear(Handle.DangerousGetHandle());
    }

    /// <summary>
    /// Dump
    /// </summary>
    public void Dump()
    {
        Soup.Internal.Cache.Dump(Handle.DangerousGetHandle());
    }

    /// <summary>
    /// Flush
    /// </summary>
    public void Flush()
    {
        Soup.Internal.Cache.Flush(Handle.DangerousGetHandle());
    }

    /// <summary>
    /// Get Max Size
    /// </summary>
    /// <returns>the maximum size of `cache`</returns>
    public uint GetMaxSize()
    {
        var result = Soup.Internal.Cache.GetMaxSize(Handle.DangerousGetHandle());
        return result;
    }

    /// <summary>
    /// Load
    /// </summary>
    public void Load()
    {
        Soup.Internal.Cache.Load(Handle.DangerousGetHandle());
    }

    /// <summary>
    /// Set Max Size
    /// </summary>
    /// <param name="maxSize">the maximum cache size</param>
    public void SetMaxSize(uint maxSize)
    {
        Soup.Internal.Cache.SetMaxSize(Handle.DangerousGetHandle(), maxSize);
    }

    /// <summary>
    /// The local directory where the cache is stored.
    /// </summary>
    public string? CacheDir
    {
        get
        {
            return CacheDirPropertyDefinition.Get(this);
        }
    }

    public static readonly GObject.Property<string?, Soup.Cache> CacheDirPropertyDefinition = new GObject.Property<string?, Soup.Cache>("cache-dir", "CacheDir");
    /// <summary>
    /// The type of the cache.
    /// </summary>
    public Soup.CacheType CacheType
    {
        get
        {
            return CacheTypePropertyDefinition.Get(this);
        }
    }

    public static readonly GObject.Property<Soup.CacheType, Soup.Cache> CacheTypePropertyDefinition = new GObject.Property<Soup.CacheType, Soup.Cache>("cache-type", "CacheType");
}
