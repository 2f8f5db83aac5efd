/*
 * Wraps a native WebKit color chooser request, which exposes the chosen color both as the GObject
 * property "rgba" and through direct native getter and setter calls. The request can be finished
 * or cancelled, and OnFinished is raised from the native "finished" signal. Creation follows the
 * same pattern as the other wrappers: wrap a pointer, register it with AddToggleRef, and call
 * Unref afterwards for fresh native references. ColorChooserRequestClass holds a class-struct
 * handle and compares by it.
 */
using System.Runtime.Versioning;

namespace WebKit;

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[GObject.Handle<Internal.ColorChooserRequestHandle>]
public sealed class ColorChooserRequest : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    /// <summary>
    /// These static descriptors are shared by all instances: the property maps the native name
    /// "rgba" to the managed name Rgba, and the signal maps "finished" to the OnFinished event.
    /// </summary>
    public static readonly GObject.Property<Gdk.RGBA, ColorChooserRequest> RgbaPropertyDefinition = new GObject.Property<Gdk.RGBA, ColorChooserRequest>("rgba", "Rgba");
    public static readonly GObject.Signal<ColorChooserRequest> FinishedSignal = new GObject.Signal<ColorChooserRequest>("finished", "OnFinished");

    protected internal ColorChooserRequest(Internal.ColorChooserRequestHandle handle) : base(handle)
    {
    }

    [System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public ColorChooserRequest(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments))
    {
    }

    [System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected ColorChooserRequest(GObject.CreationData data) : base(data)
    {
    }

    public static ColorChooserRequest NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        return CreateInstance(GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments));
    }

    public static ColorChooserRequest NewFromPointer(nint ptr, bool ownsHandle)
    {
        return (ColorChooserRequest) GObject.Internal.InstanceWrapper.WrapHandle<ColorChooserRequest>(ptr, ownsHandle);
    }

    private static ColorChooserRequest CreateInstance(nint ptr)
    {
        // Registration with AddToggleRef comes before Unref, so the reference returned by
        // NewWithProperties is released only once the cache holds the object.
        var instance = new ColorChooserRequest(new Internal.ColorChooserRequestHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        GObject.Internal.Object.Unref(ptr);
        return instance;
    }

    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        // This runs before the wrapper exists, so registration and Unref are deferred to Setup,
        // which receives the finished wrapper.
        var handle = new Internal.ColorChooserRequestHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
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
        return (GObject.Type) Internal.ColorChooserRequest.GetGType();
    }

    static object GObject.InstanceFactory.Create(nint ptr, bool ownsHandle)
    {
        // No Unref here, unlike CreateInstance; the pointer's existing reference is left in place.
        var instance = new ColorChooserRequest(new Internal.ColorChooserRequestHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(instance);
        return instance;
    }

    [Version("2.8")]
    public void Cancel()
    {
        Internal.ColorChooserRequest.Cancel(Handle.DangerousGetHandle());
    }

    [Version("2.8")]
    public void Finish()
    {
        Internal.ColorChooserRequest.Finish(Handle.DangerousGetHandle());
    }

    [Version("2.8")]
    public void GetElementRectangle(out Gdk.Rectangle rect)
    {
        // A fresh Gdk.Rectangle is allocated first and its handle is passed to the native call,
        // which writes the element's bounds into it. Callers always get a new object, never a
        // shared one.
        rect = new Gdk.Rectangle();
        Internal.ColorChooserRequest.GetElementRectangle(Handle.DangerousGetHandle(), rect.Handle);
    }

    [Version("2.8")]
    public void GetRgba(out Gdk.RGBA rgba)
    {
        // This uses the same out-parameter pattern as GetElementRectangle: a new Gdk.RGBA is
        // created and then filled through its handle.
        rgba = new Gdk.RGBA();
        Internal.ColorChooserRequest.GetRgba(Handle.DangerousGetHandle(), rgba.Handle);
    }

    [Version("2.8")]
    public void SetRgba(Gdk.RGBA rgba)
    {
        Internal.ColorChooserRequest.SetRgba(Handle.DangerousGetHandle(), rgba.Handle);
    }

    public Gdk.RGBA Rgba
    {
        // Rgba goes through the generic GObject property machinery under the name "rgba", while
        // GetRgba and SetRgba call native functions directly; both routes act on this same native
        // object.
        get => RgbaPropertyDefinition.Get(this);
        set => RgbaPropertyDefinition.Set(this, value);
    }

    public event GObject.SignalHandler<ColorChooserRequest> OnFinished
    {
        // Each add connects the given delegate to the native "finished" signal, and remove
        // disconnects that same delegate.
        add => FinishedSignal.Connect(this, value, false, null);
        remove => FinishedSignal.Disconnect(this, value);
    }
}

[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class ColorChooserRequestClass
{
    public Internal.ColorChooserRequestClassOwnedHandle Handle { get; }

    public ColorChooserRequestClass(Internal.ColorChooserRequestClassOwnedHandle handle)
    {
        Handle = handle;
    }

    public ColorChooserRequestClass() : this(Internal.ColorChooserRequestClassOwnedHandle.Create())
    {
    }

    public bool Equals(ColorChooserRequestClass other)
    {
        if (other is null)
            return false;

        if (ReferenceEquals(this, other))
            return true;

        // Equality and hashing follow Handle, so two wrappers over equal handles count as one key
        // in a dictionary.
        return Handle.Equals(other.Handle);
    }

    public override bool Equals(object obj)
    {
        return ReferenceEquals(this, obj) || obj is ColorChooserRequestClass other && Equals(other);
    }

    public override int GetHashCode()
    {
        return Handle.GetHashCode();
    }
}
