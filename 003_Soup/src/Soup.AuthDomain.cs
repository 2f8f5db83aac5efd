namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.HandleAttribute<Soup.Internal.AuthDomainHandle>]
public class AuthDomain : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    /// <summary>
    /// Wraps an existing handle and leaves its reference count alone.
    /// </summary>
    protected internal AuthDomain(Soup.Internal.AuthDomainHandle handle) : base(handle)
    {
    }

    ///<summary>This constructor is a workaround to keep legacy APIs alive. Do not use it.</summary>
    [System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected AuthDomain(GObject.CreationData data) : base(data)
    {
    }

    public new static GObject.Type GetGType() => (GObject.Type) Soup.Internal.AuthDomain.GetGType();

    static object GObject.InstanceFactory.Create(nint ptr, bool ownedRef)
    {
        var handle = new Soup.Internal.AuthDomainHandle(ptr);
        var obj = new global::Soup.AuthDomain(handle);
        GObject.Internal.InstanceCache.AddToggleRef(obj);
        return obj;
    }
}
