/*
 * Wraps a native print operation for a web view in a managed object and forwards each call to the
 * native functions in WebKit.Internal.PrintOperation, passing the raw handle. New and
 * NewWithProperties both create a fresh native object and pass it to CreateInstance.
 * CreateInstance registers a toggle reference and then drops the creation reference, so from then
 * on the managed wrapper governs the object's lifetime. Pointers that arrive from native code come
 * in through NewFromPointer or the InstanceFactory path instead. Page setup, print settings and
 * the view are also reachable as GObject properties, and failure and completion are reported
 * through signals.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Gtk;
using static WebKit.Internal.PrintOperation;

namespace WebKit;

/// <summary>
/// Class that represents a print operation.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[GObject.Handle<WebKit.Internal.PrintOperationHandle>]
public sealed class PrintOperation : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
{
    /// <summary>
    /// Every creation path ends here, and the handle must already point to a native print operation
    /// object.
    /// </summary>
    protected internal PrintOperation(Internal.PrintOperationHandle handle) : base(handle)
    {
    }
    
    [Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
    public PrintOperation(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments)) { }
    
    [Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
    protected PrintOperation(GObject.CreationData data) : base(data) { }

    public static new PrintOperation NewWithProperties(GObject.ConstructArgument[] constructArguments)
    {
        // The type passed to the native constructor comes from GetGType, so the constructed object
        // is always a print operation whatever arguments are given.
        return CreateInstance(GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments));
    }   
    
    /// <summary>
    /// Dereferences the given unmanaged memory and returns a new <see cref="PrintOperation"/> with it.
    /// </summary>
    /// <param name="ptr">a pointer to the unmanaged memory</param>
    /// <param name="ownsHandle">Whether the generated instance should own the handle or not.</param>
    /// <returns>A new instance of <see cref="PrintOperation"/>.</returns>
    public static new PrintOperation NewFromPointer(IntPtr ptr, bool ownsHandle)
        => (PrintOperation) GObject.Internal.InstanceWrapper.WrapHandle<PrintOperation>(ptr, ownsHandle);

    public static PrintOperation New(WebKit.WebView webView)
    {
        var result = WebKit.Internal.PrintOperation.New(webView.Handle.DangerousGetHandle());

        return CreateInstance(result);
    }

    private static PrintOperation CreateInstance(IntPtr ptr)
    {
        // The toggle reference is registered before Unref so the reference count never reaches
        // zero in between. Reversing the two lines could free the newly created object before the
        // wrapper holds it.
        var result = new PrintOperation(new Internal.PrintOperationHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(result);
        GObject.Internal.Object.Unref(ptr);
        
        return result;
    }

    private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
    {
        // Unlike CreateInstance, the toggle reference and the Unref are not done here. They are
        // placed in the Setup callback, which receives the constructed wrapper object.
        var handle = new Internal.PrintOperationHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
        return new GObject.CreationData
        {
            Handle = handle,
            Setup = static obj =>
            {
                GObject.Internal.InstanceCache.AddToggleRef(obj);
                GObject.Internal.Object.Unref(obj.Handle.DangerousGetHandle());
            }
        };
    }

    public new static GObject.Type GetGType() => WebKit.Internal.PrintOperation.GetGType();

    /// <summary>
    /// Registers a toggle reference but no Unref, and ignores the ownership flag. The reference the
    /// caller already holds on ptr is therefore left as it is.
    /// </summary>
    static object GObject.InstanceFactory.Create(IntPtr ptr, bool _)
    {
        var result = new PrintOperation(new Internal.PrintOperationHandle(ptr));
        GObject.Internal.InstanceCache.AddToggleRef(result);
        return result;
    }

    public Gtk.PageSetup GetPageSetup()
    {
        var result = WebKit.Internal.PrintOperation.GetPageSetup(Handle.DangerousGetHandle());

        // The wrapper is created with ownsHandle false, so it does not take over a reference from
        // this call.
        return (Gtk.PageSetup) GObject.Internal.InstanceWrapper.WrapHandle<Gtk.PageSetup>(result, false);
    }

    public Gtk.PrintSettings GetPrintSettings()
    {
        var result = WebKit.Internal.PrintOperation.GetPrintSettings(Handle.DangerousGetHandle());

        // Same ownership rule as GetPageSetup: the returned settings wrapper does not own the
        // pointer it was given.
        return (Gtk.PrintSettings) GObject.Internal.InstanceWrapper.WrapHandle<Gtk.PrintSettings>(result, false);
    }

    public void Print()
    {
        WebKit.Internal.PrintOperation.Print(Handle.DangerousGetHandle());
    }

    public WebKit.PrintOperationResponse RunDialog(Gtk.Window parent)
    {
        // A null parent is passed to native code as IntPtr.Zero instead of being dereferenced, and
        // the native response value is returned unchanged.
        var result = WebKit.Internal.PrintOperation.RunDialog(Handle.DangerousGetHandle(), parent is not null ? parent.Handle.DangerousGetHandle() : IntPtr.Zero);

        return result;
    }

    public void SetPageSetup(Gtk.PageSetup pageSetup)
    {
        WebKit.Internal.PrintOperation.SetPageSetup(Handle.DangerousGetHandle(), pageSetup.Handle.DangerousGetHandle());
    }

    public void SetPrintSettings(Gtk.PrintSettings printSettings)
    {
        WebKit.Internal.PrintOperation.SetPrintSettings(Handle.DangerousGetHandle(), printSettings.Handle.DangerousGetHandle());
    }


    /// <summary>
    /// The first string is the native property name that Get and Set use, and the second is the
    /// managed name.
    /// </summary>
    public static readonly GObject.Property<Gtk.PageSetup, PrintOperation> PageSetupPropertyDefinition = new GObject.Property<Gtk.PageSetup, PrintOperation>("page-setup", "PageSetup");

    public Gtk.PageSetup PageSetup { get => PageSetupPropertyDefinition.Get(this); set => PageSetupPropertyDefinition.Set(this, value); }
    public static readonly GObject.Property<Gtk.PrintSettings, PrintOperation> PrintSettingsPropertyDefinition = new GObject.Property<Gtk.PrintSettings, PrintOperation>("print-settings", "PrintSettings");

    public Gtk.PrintSettings PrintSettings { get => PrintSettingsPropertyDefinition.Get(this); set => PrintSettingsPropertyDefinition.Set(this, value); }
    public static readonly GObject.Property<WebKit.WebView, PrintOperation> WebViewPropertyDefinition = new GObject.Property<WebKit.WebView, PrintOperation>("web-view", "WebView");

    /// <summary>
    /// Only a getter is defined, so the view can be read through this property but not assigned.
    /// </summary>
    public WebKit.WebView WebView { get => WebViewPropertyDefinition.Get(this); }

    public sealed class FailedSignalArgs : GObject.SignalArgs
    {
        /// <summary>
        /// Args[0] holds the emitting instance, so the first real signal argument, the error, is at
        /// index 1.
        /// </summary>
        public GLib.Error Error { get => Extract<GLib.Error>(Args[0 + 1]); }
    }

    public static readonly GObject.Signal<PrintOperation, FailedSignalArgs> FailedSignal = new GObject.Signal<PrintOperation, FailedSignalArgs>("failed", "OnFailed");

    /// <summary>
    /// Passing after false connects the handler to run before the signal's default handler.
    /// </summary>
    public event GObject.SignalHandler<PrintOperation, FailedSignalArgs> OnFailed { add => FailedSignal.Connect(this, value, after: false, detail: null); remove => FailedSignal.Disconnect(this, value); }

    public static readonly GObject.Signal<PrintOperation> FinishedSignal = new GObject.Signal<PrintOperation>("finished", "OnFinished");

    public event GObject.SignalHandler<PrintOperation> OnFinished { add => FinishedSignal.Connect(this, value, after: false, detail: null); remove => FinishedSignal.Disconnect(this, value); }
}
