#nullable enable
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using static GObject.Internal.AffirmationHelper;

namespace WebKit;

/// <summary>
/// Wrapper for a form submission the engine has intercepted. The only action exposed on it is
/// Submit. The platform attributes mark it as unsupported on macOS and Windows.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[global::GObject.HandleAttribute<global::WebKit.Internal.FormSubmissionRequestHandle>]
public sealed class FormSubmissionRequest : global::GObject.Object, global::GObject.GTypeProvider, global::GObject.InstanceFactory
{
	/// <summary>
	/// Wraps the handle without changing the native reference count.
	/// </summary>
	protected internal FormSubmissionRequest(global::WebKit.Internal.FormSubmissionRequestHandle handle) : base(handle)
	{
	}

	[global::System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
	protected FormSubmissionRequest(global::GObject.CreationData data): base(data)
	{
	}

	/// <summary>
	/// Constructs a new instance of <see cref="FormSubmissionRequest" />
	/// <para>This overload takes an array of structs directly and might be more performant in the future. For now, it just redirects to the other overload.</para>
	/// </summary>
	/// <param name="constructArguments">List of properties</param>
	[global::System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId="GirCore1007", UrlFormat="https://gircore.github.io/docs/integration/diagnostic/1007.html")]
	public FormSubmissionRequest(params global::GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments))
	{
	}

	/// <summary>
	/// Constructs a new GObject instance of type <see cref="FormSubmissionRequest" /> with the provided properties.
	/// <returns>A new GObject instance of type <see cref="FormSubmissionRequest" /></returns>
	/// </summary>
	/// <param name="constructArguments">List of <see cref="ConstructArgument" /> or property names and values.</param>
	public static global::WebKit.FormSubmissionRequest NewWithProperties(global::GObject.ConstructArgument[] constructArguments)
	{
		var ptr = global::GObject.Internal.Object.NewWithProperties(
			objectType: GetGType(),
			constructArguments: constructArguments
		);
		// CreateInstance takes over the initial reference that NewWithProperties returned.
		return CreateInstance(ptr);
	}

	/// <summary>
	/// Constructs a new GObject instance of type <see cref="FormSubmissionRequest" /> from a provided native pointer.
	/// <para>When you already got an instance for this pointer, the existing will be returned.</para>
	/// <returns>A instance for the provided pointer.</returns>
	/// </summary>
	/// <param name="ptr">The native pointer the instance should be returned for.</param>
	/// <param name="ownsHandle">Whether or not ownership of the ptr should be taken or not.</param>
	public static new global::WebKit.FormSubmissionRequest? NewFromPointer(nint ptr, bool ownsHandle)
	{
		// Returns the cached wrapper when one already exists for this pointer.
		return (global::WebKit.FormSubmissionRequest) global::GObject.Internal.InstanceWrapper.WrapHandle<global::WebKit.FormSubmissionRequest>(ptr, ownsHandle);
	}

	private static global::WebKit.FormSubmissionRequest CreateInstance(nint ptr)
	{
		var target = new global::WebKit.FormSubmissionRequest(new global::WebKit.Internal.FormSubmissionRequestHandle(ptr));
		// The toggle reference comes first and the creation reference is dropped second, so the
		// count never reaches zero in between.
		global::GObject.Internal.InstanceCache.AddToggleRef(target);
		global::GObject.Internal.Object.Unref(ptr);
		return target;
	}

	/// <summary>
	/// The native object is created before the base constructor runs. The toggle reference and the
	/// unref wait for Setup, because both need the finished wrapper.
	/// </summary>
	private static global::GObject.CreationData CreateLegacy(global::GObject.ConstructArgument[] arguments)
	{

		var wrapped = new global::WebKit.Internal.FormSubmissionRequestHandle(
			global::GObject.Internal.Object.NewWithProperties(
				objectType: GetGType(),
				constructArguments: arguments
			)
		);

		return new global::GObject.CreationData
		{
			Handle = wrapped,
			Setup = (obj) => {
				// Keep this order: the toggle reference first, then the unref.
				global::GObject.Internal.InstanceCache.AddToggleRef(obj);
				global::GObject.Internal.Object.Unref(obj.Handle.DangerousGetHandle());
			},
		};
	}
	public static new GObject.Type GetGType() => (GObject.Type) global::WebKit.Internal.FormSubmissionRequest.GetGType();
	/// <summary>
	/// Unlike CreateInstance, no reference is dropped here after the toggle reference is added.
	/// </summary>
	static object global::GObject.InstanceFactory.Create(nint ptr, bool ownsHandle)
	{
		var target = new global::WebKit.FormSubmissionRequest(new global::WebKit.Internal.FormSubmissionRequestHandle(ptr));
		global::GObject.Internal.InstanceCache.AddToggleRef(target);
		return target;
	}



	/// <summary>
	/// Submits this request.
	/// <para>Submitting the request is very similar to ignoring it, except `form-submitted` signal is still emitted. Note
	/// that the values would be appended as part of the query of the URL when the request method of the form
	/// is `GET`.</para>
	/// </summary>
	/// <param name="self">a `WebKitFormSubmissionRequest`</param>
	public void Submit(){
		global::WebKit.Internal.FormSubmissionRequest.Submit(Handle.DangerousGetHandle());
	}
}
