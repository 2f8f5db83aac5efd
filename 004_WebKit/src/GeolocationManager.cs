#nullable enable
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using static GObject.Internal.AffirmationHelper;

namespace WebKit;

/// <summary>
/// Wrapper for the engine's geolocation manager. The application answers OnStart by reporting
/// positions with UpdatePosition or an error with Failed. It stops supplying positions on OnStop.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[global::GObject.HandleAttribute<global::WebKit.Internal.GeolocationManagerHandle>]
public sealed class GeolocationManager : global::GObject.Object, global::GObject.GTypeProvider, global::GObject.InstanceFactory
{
	/// <summary>
	/// Wraps the handle without changing the native reference count.
	/// </summary>
	protected internal GeolocationManager(global::WebKit.Internal.GeolocationManagerHandle handle) : base(handle)
	{
	}

	[global::System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
	protected GeolocationManager(global::GObject.CreationData data): base(data)
	{
	}

	/// <summary>
	/// Constructs a new instance of <see cref="GeolocationManager" />
	/// <para>This overload takes an array of structs directly and might be more performant in the future. For now, it just redirects to the other overload.</para>
	/// </summary>
	/// <param name="constructArguments">List of properties</param>
	[global::System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId="GirCore1007", UrlFormat="https://gircore.github.io/docs/integration/diagnostic/1007.html")]
	public GeolocationManager(params global::GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments))
	{
	}

	/// <summary>
	/// Constructs a new GObject instance of type <see cref="GeolocationManager" /> with the provided properties.
	/// <returns>A new GObject instance of type <see cref="GeolocationManager" /></returns>
	/// </summary>
	/// <param name="constructArguments">List of <see cref="ConstructArgument" /> or property names and values.</param>
	public static global::WebKit.GeolocationManager NewWithProperties(global::GObject.ConstructArgument[] constructArguments)
	{
		var ptr = global::GObject.Internal.Object.NewWithProperties(
			objectType: GetGType(),
			constructArguments: constructArguments
		);
		// CreateInstance takes over the initial reference that NewWithProperties returned.
		return CreateInstance(ptr);
	}

	/// <summary>
	/// Constructs a new GObject instance of type <see cref="GeolocationManager" /> from a provided native pointer.
	/// <para>When you already got an instance for this pointer, the existing will be returned.</para>
	/// <returns>A instance for the provided pointer.</returns>
	/// </summary>
	/// <param name="ptr">The native pointer the instance should be returned for.</param>
	/// <param name="ownsHandle">Whether or not ownership of the ptr should be taken or not.</param>
	public static new global::WebKit.GeolocationManager? NewFromPointer(nint ptr, bool ownsHandle)
	{
		return (global::WebKit.GeolocationManager) global::GObject.Internal.InstanceWrapper.WrapHandle<global::WebKit.GeolocationManager>(ptr, ownsHandle);
	}

	private static global::WebKit.GeolocationManager CreateInstance(nint ptr)
	{
		var target = new global::WebKit.GeolocationManager(new global::WebKit.Internal.GeolocationManagerHandle(ptr));
		// The toggle reference must exist before the creation reference is dropped, or the object
		// could be freed in between.
		global::GObject.Internal.InstanceCache.AddToggleRef(target);
		global::GObject.Internal.Object.Unref(ptr);
		return target;
	}

	/// <summary>
	/// The native object is created first. The toggle reference and the unref run in Setup, once
	/// the wrapper exists.
	/// </summary>
	private static global::GObject.CreationData CreateLegacy(global::GObject.ConstructArgument[] arguments)
	{

		var wrapped = new global::WebKit.Internal.GeolocationManagerHandle(
			global::GObject.Internal.Object.NewWithProperties(
				objectType: GetGType(),
				constructArguments: arguments
			)
		);

		return new global::GObject.CreationData
		{
			Handle = wrapped,
			Setup = (obj) => {
				global::GObject.Internal.InstanceCache.AddToggleRef(obj);
				global::GObject.Internal.Object.Unref(obj.Handle.DangerousGetHandle());
			},
		};
	}
	public static new GObject.Type GetGType() => (GObject.Type) global::WebKit.Internal.GeolocationManager.GetGType();
	static object global::GObject.InstanceFactory.Create(nint ptr, bool ownsHandle)
	{
		// Unlike CreateInstance, this path drops no reference after adding the toggle reference.
		var target = new global::WebKit.GeolocationManager(new global::WebKit.Internal.GeolocationManagerHandle(ptr));
		global::GObject.Internal.InstanceCache.AddToggleRef(target);
		return target;
	}


	/// <summary>
	/// This should only be called by the implementor of the `WebKitGeolocationManager::start` signal. It tells
	/// the #WebKitGeolocationManager that an error occurred when attempting to determine the current location.
	/// Any active location request will fail.
	/// </summary>
	/// <param name="self">a `WebKitGeolocationManager`</param>
	/// <param name="errorMessage">a human-readable message that describes the error</param>
	[global::WebKit.VersionAttribute("2.26")]
	public void Failed(string errorMessage){
		// The message is copied to UTF-8 for the call and released on return. According to the
		// summary above, every active location request fails.
		using var errorMessage_native = global::GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(errorMessage);
		global::WebKit.Internal.GeolocationManager.Failed(Handle.DangerousGetHandle(), errorMessage_native);
	}

	/// <param name="self">a `WebKitGeolocationManager`</param>
	[global::WebKit.VersionAttribute("2.26")]
	public bool GetEnableHighAccuracy(){
		// Calls the same native getter as the EnableHighAccuracy property.
		var gBoolean = global::WebKit.Internal.GeolocationManager.GetEnableHighAccuracy(Handle.DangerousGetHandle());
		return gBoolean;
	}
	/// <summary>
	/// This should only be called by the implementor of the WebKitGeolocationManager::start signal. It tells
	/// the WebKitGeolocationManager that a new position was determined.
	/// </summary>
	/// <param name="self">a `WebKitGeolocationManager`</param>
	/// <param name="position">a `WebKitGeolocationPosition`</param>
	[global::WebKit.VersionAttribute("2.26")]
	public void UpdatePosition(global::WebKit.GeolocationPosition position){
		// Passes the position's handle object itself rather than a raw pointer. position must not
		// be null.
		global::WebKit.Internal.GeolocationManager.UpdatePosition(Handle.DangerousGetHandle(), position.Handle);
	}


	/// <summary>
	/// Read-only. It calls the native getter directly instead of going through
	/// EnableHighAccuracyPropertyDefinition.
	/// </summary>
	public bool EnableHighAccuracy{
		get {
			var gBoolean = global::WebKit.Internal.GeolocationManager.GetEnableHighAccuracy(Handle.DangerousGetHandle());
			return gBoolean;
		}
	}
	/// <summary>
	/// This signal is emitted when the [class@WebKit.WebView] that owns the `WebKitGeolocationManager` requests
	/// location updates from the backend.
	/// </summary>
	public event global::GObject.ReturningSignalHandler<global::WebKit.GeolocationManager, bool> OnStart { add => StartSignal.Connect(this, value, false); remove => StartSignal.Disconnect(this, value); }
	/// <summary>
	/// This signal is emitted when the [class@WebKit.WebView] that owns the `WebKitGeolocationManager` wants
	/// to stop receiving location updates.
	/// </summary>
	public event global::GObject.SignalHandler<global::WebKit.GeolocationManager> OnStop { add => StopSignal.Connect(this, value, false); remove => StopSignal.Disconnect(this, value); }
	/// <summary>
	/// EnableHighAccuracy Property's Definition. For more information, <see href="https://docs.gtk.org/gobject/class.Object.html#class-properties" />
	/// </summary>
	public static readonly GObject.Property<bool, WebKit.GeolocationManager> EnableHighAccuracyPropertyDefinition = new GObject.Property<bool, WebKit.GeolocationManager>("enable-high-accuracy", "EnableHighAccuracy");
	/// <summary>
	/// Start Signal's Definition. For more information, <see href="https://docs.gtk.org/gobject/signal.Object.html" />
	/// </summary>
	public static readonly GObject.ReturningSignal<WebKit.GeolocationManager, bool> StartSignal = new GObject.ReturningSignal<WebKit.GeolocationManager, bool>("start", "OnStart");
	/// <summary>
	/// Stop Signal's Definition. For more information, <see href="https://docs.gtk.org/gobject/signal.Object.html" />
	/// </summary>
	public static readonly GObject.Signal<WebKit.GeolocationManager> StopSignal = new GObject.Signal<WebKit.GeolocationManager>("stop", "OnStop");
}
