namespace Soup;

[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.HandleAttribute<Soup.Internal.WebsocketConnectionHandle>]
public sealed class WebsocketConnection : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    /// <summary>
    /// Wraps an existing handle and leaves its reference count alone.
    /// </summary>
    protected internal WebsocketConnection(Soup.Internal.WebsocketConnectionHandle handle) : base(handle)
    {
    }

    ///<summary>This constructor is a workaround to keep legacy APIs alive. Do not use it.</summary>
    [System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected WebsocketConnection(GObject.CreationData data) : base(data)
    {
    }

    public new static GObject.Type GetGType() => (GObject.Type) Soup.Internal.WebsocketConnection.GetGType();

    static object GObject.InstanceFactory.Create(nint ptr, bool ownedRef)
    {
        var handle = new Soup.Internal.WebsocketConnectionHandle(ptr);
        var obj = new global::Soup.WebsocketConnection(handle);
        GObject.Internal.InstanceCache.AddToggleRef(obj);
        return obj;
    }
}
