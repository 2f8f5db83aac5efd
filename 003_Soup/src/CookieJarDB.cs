namespace Soup;

/// <summary>
/// Jar backed by a database file. Creation follows the base jar's pattern but builds a
/// CookieJarDBHandle, so the base helpers cannot be reused.
/// </summary>
[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.Handle<Soup.Internal.CookieJarDBHandle>]
public sealed class CookieJarDB : Soup.CookieJar, Soup.SessionFeature, GObject.GTypeProvider, GObject.InstanceFactory
{
    protected internal CookieJarDB(Soup.Internal.CookieJarDBHandle handle)  : base(handle)
    {
    }

    [System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public CookieJarDB(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments))
    {
    }

    [System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected CookieJarDB(GObject.CreationData data) : base(data)
    {
    }

    /// <summary>
    ///   Construct a new instance of this native type and take ownership.
    /// </summary>
    /// <param name="constructArguments">The construct arguments used to construct the native type.</param>
    public static new Soup.CookieJarDB NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        var ptr = GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments);
        return CreateInstance(ptr);
    }

    /// <summary>
    ///   Wrap an existing native pointer as managed instance of this native type.
    /// </summary>
    /// <param name="ptr">The pointer to the native instance.</param>
    /// <param name="ownsHandle">Defines whether this instance owns the native instance.</param>
    public static Soup.CookieJarDB NewFromPointer(nint ptr, bool ownsHandle)
    {
        return (Soup.CookieJarDB)GObject.Internal.InstanceWrapper.WrapHandle<Soup.CookieJarDB>(ptr, ownsHandle);
    }

    /// <summary>
    /// The filename must not be null. It is converted to UTF-8 and freed once the method returns.
    /// With readOnly true the jar does not take new cookies, as the ReadOnly property reports.
    /// </summary>
    public static Soup.CookieJarDB New(string filename, bool readOnly)
    {
        using var filenameOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(filename);
        var ptr = Internal.CookieJarDB.New(filenameOwnedHandle, readOnly);
        return CreateInstance(ptr);
    }

    /// <summary>
    /// The toggle ref is added before the constructor's reference is dropped, so the count never
    /// reaches zero while the wrapper is built.
    /// </summary>
    private static Soup.CookieJarDB CreateInstance(nint ptr)
    {
        var managedInstance = new Soup.CookieJarDB(new Soup.Internal.CookieJarDBHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(managedInstance);
        GObject.Internal.Object.Unref(ptr);

        return managedInstance;
    }

    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        var constructedHandle = new Soup.Internal.CookieJarDBHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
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
    public static new GObject.Type GetGType() => (GObject.Type) Internal.CookieJarDB.GetGType();

    /// <summary>
    /// No reference is dropped here, unlike CreateInstance. The ownsHandle flag does not change the
    /// outcome.
    /// </summary>
    static object GObject.InstanceFactory.Create(nint ptr, bool ownsHandle)
    {
        var managedInstance = new Soup.CookieJarDB(new Soup.Internal.CookieJarDBHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(managedInstance);
        return managedInstance;
    }

    /// <summary>
    /// Read-Only Smart Property: filename (System.String)
    /// The filename of the file containing the cookies database.
    /// </summary>
    public string? Filename { get => FilenamePropertyDefinition.Get(this); }
    /// <summary>
    /// "filename" must match the native property name. The value can be null, hence the nullable
    /// type.
    /// </summary>
    public static readonly GObject.Property<string?, Soup.CookieJarDB> FilenamePropertyDefinition = new ("filename", "Filename");
}
