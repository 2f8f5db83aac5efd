namespace WebKit;

using System;
using System.Runtime.Versioning;

/// <summary>
/// File chooser request
/// 
/// Instances of WebKitFileChooserRequest are created when a file chooser
/// dialog is to be shown, e.g. because the user activated an
/// HTML file input element.
/// App can cancel the request or proceed with it asynchronously
/// or immediately. The default signal handler for the
/// #WebKitWebView::run-file-chooser signal will proceed
/// with the request asynchronously (i.e. it calls #GtkDialog::response in an
/// idle loop), to allow applications that don't handle it
/// still to work without blocking the dialog runloop.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[global::GObject.HandleAttribute<Internal.FileChooserRequestHandle>]
public sealed class FileChooserRequest : global::GObject.Object, global::GObject.GTypeProvider, global::GObject.InstanceFactory
{
	/// <summary>
	/// Only the binding's own paths call this constructor. They register the toggle reference after
	/// the proxy exists.
	/// </summary>
	protected internal FileChooserRequest(Internal.FileChooserRequestHandle handle) : base(handle) { }

	#region Constructors
	[Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
	public FileChooserRequest(params global::GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments)) { }

	[Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
	protected FileChooserRequest(global::GObject.CreationData data) : base(data) { }

	/// <summary>
	/// Construct a <see cref="FileChooserRequest" />-proxy from an existing <see cref="global::GObject.Object"/>-pointer with explicit property-arguments.
	/// </summary>
	public static FileChooserRequest NewWithProperties(global::GObject.ConstructArgument[] constructArguments)
	{
		// The new native object starts with one reference, which CreateInstance takes over.
		var ptr = global::GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments);
		return CreateInstance(ptr);
	}

	public static new FileChooserRequest NewFromPointer(nint ptr, bool ownsHandle)
	{
		return (FileChooserRequest) global::GObject.Internal.InstanceWrapper.WrapHandle<FileChooserRequest>(ptr, ownsHandle);
	}

	/// <summary>
	/// AddToggleRef must come before Unref. Example: the count goes 1 → 2 → 1 and ends held by the
	/// toggle reference. In the reverse order, the count would reach 0 and free the object first.
	/// </summary>
	private static FileChooserRequest CreateInstance(nint ptr)
	{
		var instance = new FileChooserRequest(new Internal.FileChooserRequestHandle(ptr));
		global::GObject.Internal.InstanceCache.AddToggleRef(instance);
		global::GObject.Internal.Object.Unref(ptr); // Removing extra ref added by gi
		return instance;
	}


	/// <summary>
	/// This is the same sequence as CreateInstance, deferred into Setup because the proxy only
	/// exists after the base constructor has run.
	/// </summary>
	private static global::GObject.CreationData CreateLegacy(global::GObject.ConstructArgument[] arguments)
	{
		var ptr = global::GObject.Internal.Object.NewWithProperties(GetGType(), arguments);
		var handle = new Internal.FileChooserRequestHandle(ptr);
		return new global::GObject.CreationData {
			Handle = handle,
			Setup = static (obj) => {
				global::GObject.Internal.InstanceCache.AddToggleRef(obj);
				global::GObject.Internal.Object.Unref(obj.Handle.DangerousGetHandle()); // Removing extra ref added by gi
			},
		};
	}
	#endregion

	/// <summary>
	/// Retrieves the #GType that was registered with GLib for this class.
	/// </summary>
	/// <returns>
	/// The GType.
	/// </returns>
	public static new GObject.Type GetGType() => (GObject.Type) WebKit.Internal.FileChooserRequest.GetGType();

	/// <summary>
	/// This path only adds the toggle reference and drops no reference afterwards.
	/// </summary>
	static object global::GObject.InstanceFactory.Create(nint handle, bool ownsHandle)
	{
		var instance = new FileChooserRequest(new Internal.FileChooserRequestHandle(handle));
		global::GObject.Internal.InstanceCache.AddToggleRef(instance);
		return instance;
	}

	/// <summary>
	/// Cancels a #WebKitFileChooserRequest.
	/// </summary>
	public void Cancel()
	{
		Internal.FileChooserRequest.Cancel(Handle.DangerousGetHandle());
	}

	/// <summary>
	/// Gets the list of MIME types that @request will accept, or %NULL if no
	/// MIME types are allowed.
	/// </summary>
	/// <returns>
	/// A
	/// %NULL-terminated array of allowed MIME types, or %NULL.
	/// You should free this array when you're done using it.
	/// </returns>
	public string[] GetMimeTypes()
	{
		var result = Internal.FileChooserRequest.GetMimeTypes(Handle.DangerousGetHandle());
		return result.ConvertToStringArray() ?? throw new Exception("Unexpected null value");
	}

	/// <summary>
	/// Gets the filter for MIME types that @request will accept.
	/// </summary>
	/// <returns>
	/// A #GtkFileFilter that defines the allowed MIME types.
	/// </returns>
	public Gtk.FileFilter GetMimeTypesFilter()
	{
		var result = Internal.FileChooserRequest.GetMimeTypesFilter(Handle.DangerousGetHandle());
		// Passing false means the wrapper does not take over a reference, because the filter stays
		// owned by the request.
		return (Gtk.FileFilter) global::GObject.Internal.InstanceWrapper.WrapHandle<Gtk.FileFilter>(result, false);
	}

	/// <summary>
	/// Gets whether multiple file selection is allowed.
	/// Returns %TRUE if multiple files can be selected, or %FALSE otherwise.
	/// </summary>
	/// <returns>
	/// whether multiple file selection is allowed.
	/// </returns>
	public new bool GetSelectMultiple()
	{
		// The method is declared `new` because an inherited member has the same name. This one
		// reads the request's own select-multiple value from the native getter.
		var result = Internal.FileChooserRequest.GetSelectMultiple(Handle.DangerousGetHandle());
		return result;
	}

	/// <summary>
	/// Returns the list of files that are currently selected in @request.
	/// </summary>
	/// <returns>
	/// A
	/// %NULL-terminated array of filenames, which should be freed when done with it.
	/// </returns>
	public string[] GetSelectedFiles()
	{
		var result = Internal.FileChooserRequest.GetSelectedFiles(Handle.DangerousGetHandle());
		return result.ConvertToStringArray() ?? throw new Exception("Unexpected null value");
	}

	/// <summary>
	/// Informs WebKit that a #WebKitFileChooserRequest has been fulfilled
	/// with the file or files chosen by the user.
	/// </summary>
	/// <param name="files">
	/// A %NULL-terminated array of file paths to be selected
	/// </param>
	public void SelectFiles(string[] files)
	{
		// The terminating null entry is added during conversion, so callers pass a plain array
		// without a trailing null.
		var filesNullTerminated = GLib.Internal.Utf8StringArrayNullTerminatedOwnedHandle.Create(files);
		Internal.FileChooserRequest.SelectFiles(Handle.DangerousGetHandle(), filesNullTerminated);
	}

	/// <summary>
	/// The filter for the MIME types that the request accepts.
	/// </summary>
	public Gtk.FileFilter Filter { get => FilterPropertyDefinition.Get(this); }

	/// <summary>
	/// The MIME types that the request accepts.
	/// </summary>
	public string[] MimeTypes { get => MimeTypesPropertyDefinition.Get(this); }

	/// <inheritdoc cref="GetSelectMultiple()"/>
	public new bool SelectMultiple { get => GetSelectMultiple(); }

	/// <summary>
	/// The list of files that are currently selected in @request. Use
	/// #WebKitFileChooserRequest:select-multiple to know whether multiple file selection is allowed.
	/// </summary>
	public string[] SelectedFiles { get => SelectedFilesPropertyDefinition.Get(this); }

	/// <summary>
	/// Filter, MimeTypes and SelectedFiles read their values through these definitions by property
	/// name. SelectMultiple calls the native getter directly. Each first string must match the
	/// native property name.
	/// </summary>
	public static readonly GObject.Property<Gtk.FileFilter, FileChooserRequest> FilterPropertyDefinition = new GObject.Property<Gtk.FileFilter, FileChooserRequest>("filter", "Filter");

	public static readonly GObject.Property<string[], FileChooserRequest> MimeTypesPropertyDefinition = new GObject.Property<string[], FileChooserRequest>("mime-types", "MimeTypes");

	public static readonly GObject.Property<bool, FileChooserRequest> SelectMultiplePropertyDefinition = new GObject.Property<bool, FileChooserRequest>("select-multiple", "SelectMultiple");

	public static readonly GObject.Property<string[], FileChooserRequest> SelectedFilesPropertyDefinition = new GObject.Property<string[], FileChooserRequest>("selected-files", "SelectedFiles");
}
