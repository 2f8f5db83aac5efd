namespace WebKit;

using System;
using System.Runtime.Versioning;

/// <summary>
/// A database for retrieving the favicon of websites
/// 
/// A database used to store icons associated with pages and iconURL pairs. To
/// get the default
/// #WebKitFaviconDatabase, call webkit_web_context_get_favicon_database().
/// 
/// This database speeds up the access to the favicon by loading it from a cache
/// rather than starting from the favicon URL first. See
/// webkit_web_view_get_favicon() to get the favicon of a #WebKitWebView.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[global::GObject.HandleAttribute<Internal.FaviconDatabaseHandle>]
public sealed class FaviconDatabase : global::GObject.Object, global::GObject.GTypeProvider, global::GObject.InstanceFactory
{
	/// <summary>
	/// Only the binding's own paths call this constructor. They register the toggle reference after
	/// the proxy exists.
	/// </summary>
	protected internal FaviconDatabase(Internal.FaviconDatabaseHandle handle) : base(handle) { }

	#region Constructors
	[Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
	public FaviconDatabase(params global::GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments)) { }

	[Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
	protected FaviconDatabase(global::GObject.CreationData data) : base(data) { }

	/// <summary>
	/// Construct a <see cref="FaviconDatabase" />-proxy from an existing <see cref="global::GObject.Object"/>-pointer with explicit property-arguments.
	/// </summary>
	public static FaviconDatabase NewWithProperties(global::GObject.ConstructArgument[] constructArguments)
	{
		// The new native object starts with one reference, which CreateInstance takes over.
		var ptr = global::GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments);
		return CreateInstance(ptr);
	}

	public static new FaviconDatabase NewFromPointer(nint ptr, bool ownsHandle)
	{
		return (FaviconDatabase) global::GObject.Internal.InstanceWrapper.WrapHandle<FaviconDatabase>(ptr, ownsHandle);
	}

	/// <summary>
	/// AddToggleRef must come before Unref. Example: the count goes 1 → 2 → 1 and ends held by the
	/// toggle reference. In the reverse order, the count would reach 0 and free the object first.
	/// </summary>
	private static FaviconDatabase CreateInstance(nint ptr)
	{
		var instance = new FaviconDatabase(new Internal.FaviconDatabaseHandle(ptr));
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
		var handle = new Internal.FaviconDatabaseHandle(ptr);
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
	public static new GObject.Type GetGType() => (GObject.Type) WebKit.Internal.FaviconDatabase.GetGType();

	/// <summary>
	/// This path only adds the toggle reference and drops no reference afterwards.
	/// </summary>
	static object global::GObject.InstanceFactory.Create(nint handle, bool ownsHandle)
	{
		var instance = new FaviconDatabase(new Internal.FaviconDatabaseHandle(handle));
		global::GObject.Internal.InstanceCache.AddToggleRef(instance);
		return instance;
	}

	/// <summary>
	/// Deletes all the entries in the database.
	/// </summary>
	public void Clear()
	{
		Internal.FaviconDatabase.Clear(Handle.DangerousGetHandle());
	}

	/// <summary>
	/// Finishes an asynchronous operation started with webkit_favicon_database_get_favicon().
	/// </summary>
	/// <param name="result">
	/// a #GAsyncResult
	/// </param>
	/// <returns>
	/// the texture representing the favicon or %NULL if the icon was
	///     not found.
	/// </returns>
	public Gdk.Texture? GetFaviconFinish(Gio.AsyncResult result)
	{
		GLib.Internal.ErrorOwnedHandle errorOwnedHandle;
		// The cast to GObject.Object gives access to the native handle. An AsyncResult
		// implementation that is not a GObject.Object throws InvalidCastException here.
		var retVal = Internal.FaviconDatabase.GetFaviconFinish(Handle.DangerousGetHandle(), ((GObject.Object) result).Handle.DangerousGetHandle(), out errorOwnedHandle);
		// The error is checked before the return value is wrapped. On failure, a GException
		// carrying the native error is thrown and nothing is wrapped.
		if (!errorOwnedHandle.IsInvalid) {
			throw new global::GLib.GException(errorOwnedHandle);
		}
		// Passing true means the wrapper takes over the returned reference. The cast is nullable
		// because no texture comes back when the icon is not found.
		return (Gdk.Texture?) global::GObject.Internal.InstanceWrapper.WrapNullableHandle<Gdk.Texture>(retVal, true);
	}

	/// <summary>
	/// Synchronously gets the URL of the icon associated to a web page.
	/// </summary>
	/// <param name="pageUri">
	/// a page URI
	/// </param>
	/// <returns>
	/// The URL of the icon or %NULL if the
	/// icon URL is not known.
	/// This string is owned by WebKit so you should copy it if you need to use it outside of the
	/// main thread.
	/// </returns>
	public string GetFaviconUri(string pageUri)
	{
		// The `using` frees the UTF-8 copy of pageUri once the native call returns.
		using var pageUriNonNullableUtf8StringOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(pageUri);
		var result = Internal.FaviconDatabase.GetFaviconUri(Handle.DangerousGetHandle(), pageUriNonNullableUtf8StringOwnedHandle);
		// Per the return contract, the native string belongs to WebKit, so nothing is freed here.
		return result.ConvertToString();
	}

	/// <summary>
	/// Emitted when the database receives the icon URL of a page.
	/// 
	/// You should call webkit_favicon_database_get_favicon() from this signal.
	/// </summary>
	public event GObject.SignalHandler<FaviconDatabase, FaviconDatabase.FaviconChangedSignalArgs> OnFaviconChanged { add => FaviconChangedSignal.Connect(this, value, false); remove => FaviconChangedSignal.Disconnect(this, value); }

	/// <summary>
	/// "favicon-changed" must match the native signal name.
	/// </summary>
	public static readonly GObject.Signal<FaviconDatabase, FaviconDatabase.FaviconChangedSignalArgs> FaviconChangedSignal = new ("favicon-changed", "OnFaviconChanged");

	public sealed class FaviconChangedSignalArgs : GObject.SignalArgs
	{
		/// <summary>
		/// Args[0] holds the emitting database. The page URI and icon URI follow at 1 and 2, in the
		/// native signal's parameter order.
		/// </summary>
		public string PageUri { get => GObject.SignalArgs.Extract<string>(Args[1]); }
		public string FaviconUri { get => GObject.SignalArgs.Extract<string>(Args[2]); }
	}
}
