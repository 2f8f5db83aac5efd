/*
 * Wraps a native content sniffer object so managed code can call Sniff. Sniff takes a message and
 * a buffer and returns the native result string, along with an optional table of parameters. New
 * and NewWithProperties both follow the same steps: create the native object, wrap the pointer in
 * a ContentSnifferHandle, register a toggle reference in the instance cache, then drop the
 * reference that creation returned. The obsolete constructor path does the same two last steps,
 * but inside a Setup callback carried in CreationData. NewFromPointer and the InstanceFactory
 * entry wrap a pointer that already exists.
 */
namespace Soup;

[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.Handle<Soup.Internal.ContentSnifferHandle>]
public sealed class ContentSniffer : GObject.Object, Soup.SessionFeature, GObject.GTypeProvider, GObject.InstanceFactory
{
    protected internal ContentSniffer(Soup.Internal.ContentSnifferHandle handle)  : base(handle)
    {
    }

    [System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public ContentSniffer(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments))
    {
    }

    [System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected ContentSniffer(GObject.CreationData data) : base(data)
    {
    }

    /// <summary>
    ///   Construct a new instance of this native type and take ownership.
    /// </summary>
    /// <param name="constructArguments">The construct arguments used to construct the native type.</param>
    public static new ContentSniffer NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        // GetGType here is this class's own static, so the created native object has the sniffer's
        // type even though this method hides the base version.
        var ptr = GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments);
        return CreateInstance(ptr);
    }

    /// <summary>
    ///   Wrap an existing native pointer as managed instance of this native type.
    /// </summary>
    /// <param name="ptr">The pointer to the native instance.</param>
    /// <param name="ownsHandle">Defines whether this instance owns the native instance.</param>
    public static ContentSniffer NewFromPointer(nint ptr, bool ownsHandle)
    {
        return (ContentSniffer)GObject.Internal.InstanceWrapper.WrapHandle<ContentSniffer>(ptr, ownsHandle);
    }

    public static ContentSniffer New()
    {
        var ptr = Internal.ContentSniffer.New();
        return CreateInstance(ptr);
    }

    /// <summary>
    /// Expects ptr to carry a reference owned by the caller. The toggle reference is added first
    /// and only then is that reference released, so a reference holds the native object during the
    /// switch.
    /// </summary>
    private static ContentSniffer CreateInstance(nint ptr)
    {
        var managedInstance = new Soup.ContentSniffer(new Soup.Internal.ContentSnifferHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(managedInstance);
        GObject.Internal.Object.Unref(ptr);

        return managedInstance;
    }

    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        // The native object exists before the base constructor runs. Releasing its creation
        // reference is deferred to Setup, which mirrors CreateInstance.
        var constructedHandle = new Soup.Internal.ContentSnifferHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
        return new GObject.CreationData
        {
            Handle = constructedHandle,
            Setup = obj =>
            {
                GObject.Internal.InstanceCache.AddToggleRef(obj);
                GObject.Internal.Object.Unref(obj.Handle.DangerousGetHandle());
            }
        };
    }

    /// <summary>
    ///   Gets the native type handle.
    /// </summary>
    public static new GObject.Type GetGType() => (GObject.Type) Internal.ContentSniffer.GetGType();

    /// <summary>
    /// Unlike CreateInstance, this wraps the pointer as-is. It does not call Unref and does not
    /// read ownsHandle.
    /// </summary>
    static object GObject.InstanceFactory.Create(nint ptr, bool ownsHandle)
    {
        var managedInstance = new Soup.ContentSniffer(new Soup.Internal.ContentSnifferHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(managedInstance);
        return managedInstance;
    }

    public string Sniff(Soup.Message msg, GLib.Bytes buffer, out GLib.HashTable @params)
    {
        // This object and the message are passed as raw pointers, and the buffer as its handle
        // object. The native call fills paramsPtr with the parameter table.
        var retVal = Internal.ContentSniffer.Sniff(this.Handle.DangerousGetHandle(), msg.Handle.DangerousGetHandle(), buffer.Handle, out var paramsPtr);
        // An invalid handle gives a null out value rather than an empty table.
        @params = paramsPtr.IsInvalid ? null : new GLib.HashTable(paramsPtr);
        // The native string is converted to a managed string before it is returned.
        var retVal_ = retVal.ConvertToString();
        return retVal_;
    }
}
