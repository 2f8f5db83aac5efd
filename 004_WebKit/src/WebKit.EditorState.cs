namespace WebKit;

using System;
using System.Runtime.Versioning;

/// <summary>
/// ### A small object that contains the state of the context
/// 
/// A small object that contains the state of the context.
/// It is used to know if editor actions, like
/// #webkit_editor_state_is_undo_available() or #webkit_editor_state_is_cut_available(),
/// are available and as a notification mechanism so the value of these actions
/// is only updated when the editor state changes. See #WebKitWebView::editor-state-changed
/// signal for more details. Instances of WebKitEditorState should not be created directly.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
[global::GObject.HandleAttribute<Internal.EditorStateHandle>]
public sealed class EditorState : global::GObject.Object, global::GObject.GTypeProvider, global::GObject.InstanceFactory
{
	/// <summary>
	/// Only the binding's own paths call this constructor. Those paths register the toggle
	/// reference after the proxy exists, so a handle wrapped here is not yet tied to the instance
	/// cache.
	/// </summary>
	protected internal EditorState(Internal.EditorStateHandle handle) : base(handle) { }

	#region Constructors
	[Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
	public EditorState(params global::GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments)) { }

	/// <summary>
	/// Only the public constructor above reaches this one. The native object already exists at that
	/// point, and the reference bookkeeping waits in Setup until the managed proxy is built.
	/// </summary>
	[Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
	protected EditorState(global::GObject.CreationData data) : base(data) { }

	/// <summary>
	/// Construct a <see cref="EditorState" />-proxy from an existing <see cref="global::GObject.Object"/>-pointer with explicit property-arguments.
	/// </summary>
	public static EditorState NewWithProperties(global::GObject.ConstructArgument[] constructArguments)
	{
		// The new native object starts with one reference, which CreateInstance takes over.
		var ptr = global::GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments);
		return CreateInstance(ptr);
	}

	/// <summary>
	/// Pass ownsHandle as true only when handing over a reference the caller holds. Pass false for
	/// pointers borrowed from the native side.
	/// </summary>
	public static new EditorState NewFromPointer(nint ptr, bool ownsHandle)
	{
		return (EditorState) global::GObject.Internal.InstanceWrapper.WrapHandle<EditorState>(ptr, ownsHandle);
	}

	/// <summary>
	/// The order matters. The toggle reference must be added before the initial reference is
	/// dropped. Example: the count is 1 after creation, 2 after AddToggleRef and back to 1 after
	/// Unref, and that last reference is the toggle reference. If Unref came first, the count would
	/// reach 0 and free the object under the proxy.
	/// </summary>
	private static EditorState CreateInstance(nint ptr)
	{
		var instance = new EditorState(new Internal.EditorStateHandle(ptr));
		global::GObject.Internal.InstanceCache.AddToggleRef(instance);
		global::GObject.Internal.Object.Unref(ptr); // Removing extra ref added by gi
		return instance;
	}


	/// <summary>
	/// This does the same reference sequence as CreateInstance. It is deferred into Setup because
	/// the proxy instance does not exist until the base constructor has run.
	/// </summary>
	private static global::GObject.CreationData CreateLegacy(global::GObject.ConstructArgument[] arguments)
	{
		var ptr = global::GObject.Internal.Object.NewWithProperties(GetGType(), arguments);
		var handle = new Internal.EditorStateHandle(ptr);
		return new global::GObject.CreationData {
			Handle = handle,
			Setup = static (obj) => {
				// AddToggleRef must stay before the Unref below, for the same reason as in
				// CreateInstance.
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
	public static new GObject.Type GetGType() => (GObject.Type) WebKit.Internal.EditorState.GetGType();

	/// <summary>
	/// This path only adds the toggle reference. Unlike CreateInstance, it does not drop any
	/// reference afterwards.
	/// </summary>
	static object global::GObject.InstanceFactory.Create(nint handle, bool ownsHandle)
	{
		var instance = new EditorState(new Internal.EditorStateHandle(handle));
		global::GObject.Internal.InstanceCache.AddToggleRef(instance);
		return instance;
	}

	/// <summary>
	/// Gets the currently typing attributes at the #WebKitEditorState:cursor-position.
	/// </summary>
	/// <returns>
	/// the typing attributes of the cursor
	/// </returns>
	[Version("2.10")]
	public uint GetTypingAttributes()
	{
		var result = Internal.EditorState.GetTypingAttributes(Handle.DangerousGetHandle());
		return result;
	}

	/// <summary>
	/// Gets whether a selection or cursor position is active and copy is available.
	/// 
	/// This method always returns %FALSE if #WebKitEditorState is not ready (i.e., if
	/// #WebKitEditorState:is-ready is %FALSE), so you must call it after the
	/// #WebKitEditorState:is-ready becomes %TRUE, for instance from a
	/// #WebKitWebView::editor-state-changed signal handler.
	/// </summary>
	/// <returns>
	/// %TRUE if copy is available, or %FALSE otherwise
	/// </returns>
	[Version("2.20")]
	public bool IsCopyAvailable()
	{
		// Nothing is cached on the managed side, and each call asks the native object. Query again
		// after OnChanged instead of keeping an earlier result.
		var result = Internal.EditorState.IsCopyAvailable(Handle.DangerousGetHandle());
		return result;
	}

	/// <summary>
	/// Gets whether a selection is active and cut is available.
	/// 
	/// This method always returns %FALSE if #WebKitEditorState is not ready (i.e., if
	/// #WebKitEditorState:is-ready is %FALSE), so you must call it after the
	/// #WebKitEditorState:is-ready becomes %TRUE, for instance from a
	/// #WebKitWebView::editor-state-changed signal handler.
	/// </summary>
	/// <returns>
	/// %TRUE if cut is available, or %FALSE otherwise
	/// </returns>
	[Version("2.20")]
	public bool IsCutAvailable()
	{
		var result = Internal.EditorState.IsCutAvailable(Handle.DangerousGetHandle());
		return result;
	}

	/// <summary>
	/// Gets whether paste is available.
	/// 
	/// This method always returns %FALSE if #WebKitEditorState is not ready (i.e., if
	/// #WebKitEditorState:is-ready is %FALSE), so you must call it after the
	/// #WebKitEditorState:is-ready becomes %TRUE, for instance from a
	/// #WebKitWebView::editor-state-changed signal handler.
	/// </summary>
	/// <returns>
	/// %TRUE if paste is available, or %FALSE otherwise
	/// </returns>
	[Version("2.20")]
	public bool IsPasteAvailable()
	{
		var result = Internal.EditorState.IsPasteAvailable(Handle.DangerousGetHandle());
		return result;
	}

	/// <summary>
	/// Gets whether an editor action can be redone.
	/// 
	/// This method always returns %FALSE if #WebKitEditorState is not ready (i.e., if
	/// #WebKitEditorState:is-ready is %FALSE), so you must call it after the
	/// #WebKitEditorState:is-ready becomes %TRUE, for instance from a
	/// #WebKitWebView::editor-state-changed signal handler.
	/// </summary>
	/// <returns>
	/// %TRUE if there is an action that can be redone, or %FALSE otherwise
	/// </returns>
	[Version("2.20")]
	public bool IsRedoAvailable()
	{
		var result = Internal.EditorState.IsRedoAvailable(Handle.DangerousGetHandle());
		return result;
	}

	/// <summary>
	/// Gets whether an editor action can be undone.
	/// 
	/// This method always returns %FALSE if #WebKitEditorState is not ready (i.e., if
	/// #WebKitEditorState:is-ready is %FALSE), so you must call it after the
	/// #WebKitEditorState:is-ready becomes %TRUE, for instance from a
	/// #WebKitWebView::editor-state-changed signal handler.
	/// </summary>
	/// <returns>
	/// %TRUE if there is an action that can be undone, or %FALSE otherwise
	/// </returns>
	[Version("2.20")]
	public bool IsUndoAvailable()
	{
		var result = Internal.EditorState.IsUndoAvailable(Handle.DangerousGetHandle());
		return result;
	}

	/// <summary>
	/// Currently typing attributes of the cursor
	/// </summary>
	public uint TypingAttributes { get => GetTypingAttributes(); }

	/// <summary>
	/// The first string must match the native property name exactly. The second is the managed
	/// name.
	/// </summary>
	public static readonly GObject.Property<uint, EditorState> TypingAttributesPropertyDefinition = new GObject.Property<uint, EditorState>("typing-attributes", "TypingAttributes");

	/// <summary>
	/// Emitted when editor state has changed.
	/// </summary>
	public event GObject.SignalHandler<EditorState> OnChanged { add => ChangedSignal.Connect(this, value, false); remove => ChangedSignal.Disconnect(this, value); }

	/// <summary>
	/// OnChanged connects and disconnects through this shared static definition. "changed" must
	/// match the native signal name.
	/// </summary>
	public static readonly GObject.Signal<EditorState> ChangedSignal = new ("changed", "OnChanged");
}
