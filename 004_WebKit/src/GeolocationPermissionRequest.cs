#nullable enable
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using static GObject.Internal.AffirmationHelper;

namespace WebKit;

/// <summary>
/// A location permission request from a page. The application answers it with Allow or Deny, which
/// implement the PermissionRequest interface.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[global::GObject.HandleAttribute<global::WebKit.Internal.GeolocationPermissionRequestHandle>]
public sealed class GeolocationPermissionRequest : global::GObject.Object, global::WebKit.PermissionRequest, global::GObject.GTypeProvider, global::GObject.InstanceFactory
{
	/// <summary>
	/// Wraps the handle without changing the native reference count.
	/// </summary>
	protected internal GeolocationPermissionRequest(global::WebKit.Internal.GeolocationPermissionRequestHandle handle) : base(handle)
	{
	}

	[global::System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
	protected GeolocationPermissionRequest(global::GObject.CreationData data): base(data)
	{
	}

	/// <summary>
	/// Constructs a new instance of <see cref="GeolocationPermissionRequest" />
	/// <para>This overload takes an array of structs directly and might be more performant in the future. For now, it just redirects to the other overload.</para>
	/// </summary>
	/// <param name="constructArguments">List of properties</param>
	[global::System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId="GirCore1007", UrlFormat="https://gircore.github.io/docs/integration/diagnostic/1007.html")]
	public GeolocationPermissionRequest(params global::GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments))
	{
	}

	/// <summary>
	/// Constructs a new GObject instance of type <see cref="GeolocationPermissionRequest" /> with the provided properties.
	/// <returns>A new GObject instance of type <see cref="GeolocationPermissionRequest" /></returns>
	/// </summary>
	/// <param name="constructArguments">List of <see cref="ConstructArgument" /> or property names and values.</param>
	public static global::WebKit.GeolocationPermissionRequest NewWithProperties(global::GObject.ConstructArgument[] constructArguments)
	{
		var ptr = global::GObject.Internal.Object.NewWithProperties(
			objectType: GetGType(),
			constructArguments: constructArguments
		);
		// CreateInstance takes over the initial reference that NewWithProperties returned.
		return CreateInstance(ptr);
	}

	/// <summary>
	/// Constructs a new GObject instance of type <see cref="GeolocationPermissionRequest" /> from a provided native pointer.
	/// <para>When you already got an instance for this pointer, the existing will be returned.</para>
	/// <returns>A instance for the provided pointer.</returns>
	/// </summary>
	/// <param name="ptr">The native pointer the instance should be returned for.</param>
	/// <param name="ownsHandle">Whether or not ownership of the ptr should be taken or not.</param>
	public static new global::WebKit.GeolocationPermissionRequest? NewFromPointer(nint ptr, bool ownsHandle)
	{
		return (global::WebKit.GeolocationPermissionRequest) global::GObject.Internal.InstanceWrapper.WrapHandle<global::WebKit.GeolocationPermissionRequest>(ptr, ownsHandle);
	}

	private static global::WebKit.GeolocationPermissionRequest CreateInstance(nint ptr)
	{
		var target = new global::WebKit.GeolocationPermissionRequest(new global::WebKit.Internal.GeolocationPermissionRequestHandle(ptr));
		// The toggle reference is added before the creation reference is dropped, so the count
		// never reaches zero while the wrapper exists.
		global::GObject.Internal.InstanceCache.AddToggleRef(target);
		global::GObject.Internal.Object.Unref(ptr);
		return target;
	}

	/// <summary>
	/// The native object is created before the base constructor runs. The reference steps wait for
	/// Setup, because they need the wrapper.
	/// </summary>
	private static global::GObject.CreationData CreateLegacy(global::GObject.ConstructArgument[] arguments)
	{

		var wrapped = new global::WebKit.Internal.GeolocationPermissionRequestHandle(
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
	public static new GObject.Type GetGType() => (GObject.Type) global::WebKit.Internal.GeolocationPermissionRequest.GetGType();
	static object global::GObject.InstanceFactory.Create(nint ptr, bool ownsHandle)
	{
		// Unlike CreateInstance, no reference is dropped after the toggle reference is added.
		var target = new global::WebKit.GeolocationPermissionRequest(new global::WebKit.Internal.GeolocationPermissionRequestHandle(ptr));
		global::GObject.Internal.InstanceCache.AddToggleRef(target);
		return target;
	}


	/// <param name="self">a `WebKitPermissionRequest`</param>
	public void Allow(){
		// Calls the PermissionRequest interface's native function with this request's handle.
		global::WebKit.Internal.PermissionRequest.Allow(Handle.DangerousGetHandle());
	}

	/// <param name="self">a `WebKitPermissionRequest`</param>
	public void Deny(){
		// Uses the same interface function set as Allow, with this request's handle.
		global::WebKit.Internal.PermissionRequest.Deny(Handle.DangerousGetHandle());
	}
}
