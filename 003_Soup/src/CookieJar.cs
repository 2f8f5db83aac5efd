/*
 * Wraps a native cookie jar object. Cookies can be added as Cookie objects or as header strings,
 * listed, queried for a URI and deleted, and the accept policy can be read or changed. Creation
 * follows the usual steps: make the native object, wrap it in a CookieJarHandle, register a toggle
 * reference in the instance cache, then drop the creation reference. Optional URI arguments become
 * the null URI handle when they are absent. Changes are reported through the changed signal, whose
 * arguments expose the old and new cookie.
 */
namespace Soup;

[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[GObject.Handle<Soup.Internal.CookieJarHandle>]
public class CookieJar : GObject.Object, Soup.SessionFeature, GObject.GTypeProvider, GObject.InstanceFactory
{
    /// <summary>
    /// This is protected internal and the class is not sealed, so CookieJarDB and CookieJarText can
    /// pass their own handle types up through it.
    /// </summary>
    protected internal CookieJar(Soup.Internal.CookieJarHandle handle)  : base(handle)
    {
    }

    [System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public CookieJar(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments))
    {
    }

    [System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected CookieJar(GObject.CreationData data) : base(data)
    {
    }

    /// <summary>
    ///   Construct a new instance of this native type and take ownership.
    /// </summary>
    /// <param name="constructArguments">The construct arguments used to construct the native type.</param>
    public static new Soup.CookieJar NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        // GetGType resolves to CookieJar's static, so this creates a plain jar. Subclasses hide
        // the method with their own version.
        var ptr = GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments);
        return CreateInstance(ptr);
    }

    /// <summary>
    ///   Wrap an existing native pointer as managed instance of this native type.
    /// </summary>
    /// <param name="ptr">The pointer to the native instance.</param>
    /// <param name="ownsHandle">Defines whether this instance owns the native instance.</param>
    public static Soup.CookieJar NewFromPointer(nint ptr, bool ownsHandle)
    {
        return (Soup.CookieJar)GObject.Internal.InstanceWrapper.WrapHandle<Soup.CookieJar>(ptr, ownsHandle);
    }

    public static Soup.CookieJar New()
    {
        var ptr = Internal.CookieJar.New();
        return CreateInstance(ptr);
    }

    /// <summary>
    /// The toggle reference is added before Unref drops the creation reference. In the other order,
    /// nothing would hold the native object between the two calls.
    /// </summary>
    private static Soup.CookieJar CreateInstance(nint ptr)
    {
        var managedInstance = new Soup.CookieJar(new Soup.Internal.CookieJarHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(managedInstance);
        GObject.Internal.Object.Unref(ptr);

        return managedInstance;
    }

    /// <summary>
    /// The native jar is created before the base constructor runs. Setup later performs the
    /// toggle-reference and Unref steps from CreateInstance.
    /// </summary>
    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        var constructedHandle = new Soup.Internal.CookieJarHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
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
    public static new GObject.Type GetGType() => (GObject.Type) Internal.CookieJar.GetGType();

    /// <summary>
    /// Wraps an existing pointer without calling Unref, so the incoming reference is left in place.
    /// ownsHandle is not read.
    /// </summary>
    static object GObject.InstanceFactory.Create(nint ptr, bool ownsHandle)
    {
        var managedInstance = new Soup.CookieJar(new Soup.Internal.CookieJarHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(managedInstance);
        return managedInstance;
    }

    public void AddCookie(Soup.Cookie cookie)
    {
        // The native call receives the result of UnownedCopy rather than the cookie's own handle
        // object.
        Internal.CookieJar.AddCookie(this.Handle.DangerousGetHandle(), cookie.Handle.UnownedCopy());
    }

    public void AddCookieFull(Soup.Cookie cookie, GLib.Uri? uri, GLib.Uri? firstParty)
    {
        var thisHandle = this.Handle.DangerousGetHandle();
        var cookieNative = cookie.Handle.UnownedCopy();
        // A null uri or firstParty becomes the null URI handle, so either one may be omitted.
        GLib.Internal.UriHandle uriHandle = uri?.Handle ?? (GLib.Internal.UriHandle) GLib.Internal.UriUnownedHandle.NullHandle;
        GLib.Internal.UriHandle firstPartyHandle = firstParty?.Handle ?? (GLib.Internal.UriHandle) GLib.Internal.UriUnownedHandle.NullHandle;
        Internal.CookieJar.AddCookieFull(thisHandle, cookieNative, uriHandle, firstPartyHandle);
    }

    public void AddCookieWithFirstParty(GLib.Uri firstParty, Soup.Cookie cookie)
    {
        Internal.CookieJar.AddCookieWithFirstParty(this.Handle.DangerousGetHandle(), firstParty.Handle, cookie.Handle.UnownedCopy());
    }

    public GLib.SList AllCookies()
    {
        // The native list is wrapped as a GLib.SList. Its elements are not turned into Cookie
        // objects here.
        var retVal = Internal.CookieJar.AllCookies(this.Handle.DangerousGetHandle());
        var retVal_ = new GLib.SList(retVal);
        return retVal_;
    }

    public void DeleteCookie(Soup.Cookie cookie)
    {
        // Unlike the add methods, this passes the cookie's own handle with no copy.
        Internal.CookieJar.DeleteCookie(this.Handle.DangerousGetHandle(), cookie.Handle);
    }

    public Soup.CookieJarAcceptPolicy GetAcceptPolicy()
    {
        var retVal = Internal.CookieJar.GetAcceptPolicy(this.Handle.DangerousGetHandle());
        return retVal;
    }

    public GLib.SList GetCookieList(GLib.Uri uri, bool forHttp)
    {
        var retVal = Internal.CookieJar.GetCookieList(this.Handle.DangerousGetHandle(), uri.Handle, forHttp);
        var retVal_ = new GLib.SList(retVal);
        return retVal_;
    }

    public GLib.SList GetCookieListWithSameSiteInfo(GLib.Uri uri, GLib.Uri? topLevel, GLib.Uri? siteForCookies, bool forHttp, bool isSafeMethod, bool isTopLevelNavigation)
    {
        var thisHandle = this.Handle.DangerousGetHandle();
        var uriOwnedHandle = uri.Handle;
        // A null topLevel or siteForCookies becomes the null URI handle. The three flags are
        // passed through unchanged.
        GLib.Internal.UriHandle topLevelHandle = topLevel?.Handle ?? (GLib.Internal.UriHandle) GLib.Internal.UriUnownedHandle.NullHandle;
        GLib.Internal.UriHandle siteForCookiesHandle = siteForCookies?.Handle ?? (GLib.Internal.UriHandle) GLib.Internal.UriUnownedHandle.NullHandle;
        var retVal = Internal.CookieJar.GetCookieListWithSameSiteInfo(thisHandle, uriOwnedHandle, topLevelHandle, siteForCookiesHandle, forHttp, isSafeMethod, isTopLevelNavigation);
        var retVal_ = new GLib.SList(retVal);
        return retVal_;
    }

    /// <summary>
    /// The nullable return type allows the native call to yield no string, in which case
    /// ConvertToString gives null.
    /// </summary>
    public string? GetCookies(GLib.Uri uri, bool forHttp)
    {
        var retVal = Internal.CookieJar.GetCookies(this.Handle.DangerousGetHandle(), uri.Handle, forHttp);
        var retVal_ = retVal.ConvertToString();
        return retVal_;
    }

    public bool IsPersistent()
    {
        var retVal = Internal.CookieJar.IsPersistent(this.Handle.DangerousGetHandle());
        return retVal;
    }

    public void SetAcceptPolicy(Soup.CookieJarAcceptPolicy policy)
    {
        Internal.CookieJar.SetAcceptPolicy(this.Handle.DangerousGetHandle(), policy);
    }

    public void SetCookie(GLib.Uri uri, string cookie)
    {
        using var cookieOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(cookie);
        Internal.CookieJar.SetCookie(this.Handle.DangerousGetHandle(), uri.Handle, cookieOwnedHandle);
    }

    public void SetCookieWithFirstParty(GLib.Uri uri, GLib.Uri firstParty, string cookie)
    {
        using var cookieOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(cookie);
        Internal.CookieJar.SetCookieWithFirstParty(this.Handle.DangerousGetHandle(), uri.Handle, firstParty.Handle, cookieOwnedHandle);
    }

    /// <summary>
    /// The policy the jar should use to determine what cookies to accept
    /// </summary>
    public Soup.CookieJarAcceptPolicy AcceptPolicy
    {
        // This makes the same native calls as GetAcceptPolicy and SetAcceptPolicy, so the property
        // and the methods are interchangeable.
        get
        {
            return Internal.CookieJar.GetAcceptPolicy(this.Handle.DangerousGetHandle());
        }
        set
        {
            Internal.CookieJar.SetAcceptPolicy(this.Handle.DangerousGetHandle(), value);
        }
    }


    /// <summary>
    /// Read-Only Smart Property: read-only (System.Boolean)
    /// Controls whether the jar is able to have cookies added to it (e.g. by receiving a "Set-Cookie" header in a request response). This could be used to create a jar that only sends out cookies without accepting new ones.
    /// </summary>
    public bool ReadOnly { get => ReadOnlyPropertyDefinition.Get(this); }
    /// <summary>
    /// Links the native property name to the managed one. ReadOnly above has no direct native
    /// getter and is read through ReadOnlyPropertyDefinition.
    /// </summary>
    public static readonly GObject.Property<Soup.CookieJarAcceptPolicy, Soup.CookieJar> AcceptPolicyPropertyDefinition = new ("accept-policy", "AcceptPolicy");
    public static readonly GObject.Property<bool, Soup.CookieJar> ReadOnlyPropertyDefinition = new ("read-only", "ReadOnly");
    public event GObject.SignalHandler<Soup.CookieJar, Soup.CookieJar.ChangedSignalArgs> OnChanged
    {
        // Adding a handler connects it to the changed signal, and removing it disconnects that
        // same delegate.
        add => ChangedSignal.Connect(this, value, false);
        remove => ChangedSignal.Disconnect(this, value);
    }

    /// <summary>
    /// Defines the <see cref="CookieJar.OnChanged">changed</see> signal.
    /// </summary>
    public static readonly GObject.Signal<Soup.CookieJar, Soup.CookieJar.ChangedSignalArgs> ChangedSignal = new ("changed", "OnChanged");

    /// <summary>
    /// Arguments for the <see cref="CookieJar.OnChanged">OnChanged</see> signal.
    /// </summary>
    public sealed class ChangedSignalArgs : GObject.SignalArgs
    {
        /// <summary>
        /// The cookie that was changed.
        /// </summary>
        public Soup.Cookie OldCookie
        {
            get
            {
                // The getters here do not read Args[0]. The old cookie is taken from index 1 and
                // the new cookie from index 2.
                return GObject.SignalArgs.Extract<Cookie>(Args[1]);
            }
        }
        /// <summary>
        /// The added or updated cookie.
        /// </summary>
        public Soup.Cookie NewCookie
        {
            get
            {
                return GObject.SignalArgs.Extract<Cookie>(Args[2]);
            }
        }
    }

}
