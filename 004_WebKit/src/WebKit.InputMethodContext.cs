#nullable enable
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;


namespace WebKit
{
    /// <summary>
    /// Base class for the input method implementations. Applications can
    /// override the behaviour of the key bindings for each #WebKitInputMethodContext
    /// implementation by binding the appropriate signals or creating new signal
    /// bindings programmatically.
    /// For example, to make Delete key emit "font.bold" on your
    /// #WebKitInputMethodContext, use:
    /// <code><pre>
    /// <span class="lineno"> 1 </span>webkit_input_method_context_bind_keyboard_event_command (context, GDK_KEY_Delete, 0, "font.bold");
    /// </pre></code>
    /// Do not forget to reset the signal bindings when a new input method context is
    /// set as the input method on #WebKitWebView:
    /// <code><pre>
    /// <span class="lineno"> 1 </span>static void inputMethodChanged(WebKitWebView *webView, GParamSpec *spec, gpointer user_data)
    /// <span class="lineno"> 2 </span>{
    /// <span class="lineno"> 3 </span>    WebKitInputMethodContext *context = webkit_web_view_get_input_method_context(webView);
    /// <span class="lineno"> 4 </span>    if (!context)
    /// <span class="lineno"> 5 </span>        return;
    /// <span class="lineno"> 6 </span>
    /// <span class="lineno"> 7 </span>    webkit_input_method_context_reset_signal_bindings(context);
    /// <span class="lineno"> 8 </span>    webkit_input_method_context_bind_keyboard_event_command(context, GDK_KEY_Delete, 0, "font.bold");
    /// <span class="lineno"> 9 </span>}
    /// </pre></code>
    /// </summary>
    [GObject.HandleAttribute<WebKit.Internal.InputMethodContextHandle>]
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public class InputMethodContext : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
    {
        /// <summary>
        /// This class is not sealed, so managed subclasses can implement an input method. Property
        /// and signal name strings here must match the native names exactly, and the second string
        /// names the managed member.
        /// </summary>
        public static readonly GObject.Property<WebKit.InputHints, WebKit.InputMethodContext> InputHintsPropertyDefinition = new GObject.Property<WebKit.InputHints, WebKit.InputMethodContext>("input-hints", "InputHints");
        
        public static readonly GObject.Property<WebKit.InputPurpose, WebKit.InputMethodContext> InputPurposePropertyDefinition = new GObject.Property<WebKit.InputPurpose, WebKit.InputMethodContext>("input-purpose", "InputPurpose");
        
        /// <summary>
        /// Committed carries the text, and DeleteSurrounding carries an offset and a character
        /// count. The three preedit signals carry no arguments.
        /// </summary>
        public static readonly GObject.Signal<WebKit.InputMethodContext,WebKit.InputMethodContext.CommittedSignalArgs> CommittedSignal = new GObject.Signal<WebKit.InputMethodContext, WebKit.InputMethodContext.CommittedSignalArgs>("committed", "OnCommitted");
        
        public static readonly GObject.Signal<WebKit.InputMethodContext,WebKit.InputMethodContext.DeleteSurroundingSignalArgs> DeleteSurroundingSignal = new GObject.Signal<WebKit.InputMethodContext, WebKit.InputMethodContext.DeleteSurroundingSignalArgs>("delete-surrounding", "OnDeleteSurrounding");
        
        public static readonly GObject.Signal<WebKit.InputMethodContext> PreeditChangedSignal = new GObject.Signal<WebKit.InputMethodContext>("preedit-changed", "OnPreeditChanged");
        
        public static readonly GObject.Signal<WebKit.InputMethodContext> PreeditFinishedSignal = new GObject.Signal<WebKit.InputMethodContext>("preedit-finished", "OnPreeditFinished");
        
        public static readonly GObject.Signal<WebKit.InputMethodContext> PreeditStartedSignal = new GObject.Signal<WebKit.InputMethodContext>("preedit-started", "OnPreeditStarted");

        /// <summary>
        /// Constructs a new GObject
        /// </summary>
        /// <param name="handle">The specific handle to construct the GObject with</param>
        protected internal InputMethodContext(WebKit.Internal.InputMethodContextHandle handle) : base(handle) {}

        /// <summary>
        /// Allow derived classes (e.g. user defined classes) to create a strong .NET instance
        /// which points to a new unowned native object. The native object will be created with the provided constructArguments.
        /// Note: Rather than calling this constructor directly, this is handled by <see cref="GObject.Object.New"/>
        /// </summary>
        [Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
        public InputMethodContext(params GObject.ConstructArgument[] constructArguments) : this(WebKit.InputMethodContext.CreateLegacy(constructArguments)) {}

        /// <summary>
        /// This constructor is required to keep legacy APIs alive. Do not use it.
        /// </summary>
        /// <param name="data">Creation data</param>
        [Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
        protected InputMethodContext(GObject.CreationData data) : base(data) {}

        /// <summary>
        /// Consumes already initialized native object handle. The instance will be weak
        /// You can use this method to create type safe subclasses which represent a native type.
        /// </summary>
        /// <param name="constructArguments">Construct arguments</param>
        public new static WebKit.InputMethodContext NewWithProperties(GObject.ConstructArgument[] constructArguments)
        {
            // CreateInstance takes over the creation reference, so the caller must not release it
            // separately.
            return WebKit.InputMethodContext.CreateInstance(GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments));
        }

        /// <summary>
        /// Allows instantiation of otherwise abstract classes. The typical use case is 
        /// generic factory methods where the type (e.g. T : GObject) is only known at runtime.
        /// The actual native type will be derived from the provided pointer and the provided T will be used as
        /// a cast class. That means:
        /// 1. typeof(<see cref="GObject.Object"/>) will create a new instance of the most derived type for the native object.
        /// 2. typeof(<see cref="MyWidget"/>) will throw an exception if the native pointer type is not of that type.
        /// </summary>
        /// <param name="ptr">Pointer to native object.</param>
        /// <param name="ownsHandle">Ownership hint. Set to true if the GBoxed is owner of the given native handle (e.g. you create the object with `g_object_new`) Set to false if the the GBoxed is not owner of the given native handle (e.g. get a singleton object.)</param>
        /// <returns>Returns a type safe object (boxed record) which represents the given native handle.</returns>
        public new static WebKit.InputMethodContext NewFromPointer(IntPtr ptr, bool ownsHandle)
        {
            return (WebKit.InputMethodContext) GObject.Internal.InstanceWrapper.WrapHandle<WebKit.InputMethodContext>(ptr, ownsHandle);
        }
        
        private static WebKit.InputMethodContext CreateInstance(IntPtr ptr)
        {
            var instance = new WebKit.InputMethodContext(new WebKit.Internal.InputMethodContextHandle(ptr));
            // Add the toggle reference before the Unref below. Otherwise dropping the creation
            // reference could destroy the object before the wrapper holds it.
            GObject.Internal.InstanceCache.AddToggleRef(instance);
            // After this Unref, only the toggle reference keeps the native object alive.
            GObject.Internal.Object.Unref(ptr);
            return instance;
        }
        
        private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
        {
            // The managed instance does not exist yet, so the toggle reference and Unref wait for
            // Setup, which runs after the base constructor has built the instance.
            var handle = new WebKit.Internal.InputMethodContextHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
            return new GObject.CreationData() {
                Handle = handle,
                Setup = obj => 
                {
                    GObject.Internal.InstanceCache.AddToggleRef(obj);
                         GObject.Internal.Object.Unref(obj.Handle.DangerousGetHandle());
                }
            };
        }

        /// <summary>
        /// Method to retrieve the native GType object. Calling this method will ensure that the native type system is initialized and
        /// the native GObject type is registered within the type system. This means that this method can be called without any
        /// constraints. Use this method to get the native GType e.g. in native interop method implementation.
        /// </summary>
        /// <returns>Returns the GType of the native object.</returns>
        public new static GObject.Type GetGType() {
            var __result = WebKit.Internal.InputMethodContext.GetGType();
            return (GObject.Type) __result;
        }

        /// <summary>
        /// The ownership flag is ignored and no Unref is done here, unlike CreateInstance.
        /// </summary>
        static object GObject.InstanceFactory.Create(IntPtr ptr, bool _)
        {
            var instance = new WebKit.InputMethodContext(new WebKit.Internal.InputMethodContextHandle(ptr));
            GObject.Internal.InstanceCache.AddToggleRef(instance);
            return instance;
        }

        /// <summary>
        /// Filter key events for the #WebKitInputMethodContext implementation, which might
        /// handle them to generate the proper input sequence. If the event is handled
        /// by the context, signals like webkit_input_method_context::preedit_started,
        /// webkit_input_method_context::preedit_changed, webkit_input_method_context::preedit_finished or
        /// webkit_input_method_context::committed will be emitted.
        /// </summary>
        /// <param name="keyEvent">A #GdkEvent of type %GDK_KEY_PRESS or %GDK_KEY_RELEASE.</param>
        /// <returns>
        /// %TRUE if @event will be handled by the @context
        /// or %FALSE otherwise.
        /// </returns>
        [Version("2.28")]
        public bool FilterKeyEvent(Gdk.Event keyEvent)
        {
            // keyEvent.Handle is read unconditionally, so a null event throws
            // NullReferenceException. Only key press and key release events apply. A true result
            // means preedit or committed signals may follow.
            var __result = WebKit.Internal.InputMethodContext.FilterKeyEvent(Handle.DangerousGetHandle(), keyEvent.Handle);
            return __result;
        }

        /// <summary>
        /// Gets the input hints of @context.
        /// </summary>
        /// <returns>
        /// The input hints of @context.
        /// </returns>
        [Version("2.28")]
        public WebKit.InputHints GetInputHints()
        {
            var __result = WebKit.Internal.InputMethodContext.GetInputHints(Handle.DangerousGetHandle());
            return __result;
        }

        /// <summary>
        /// Gets the input purpose of @context.
        /// </summary>
        /// <returns>
        /// The input purpose of @context.
        /// </returns>
        [Version("2.28")]
        public WebKit.InputPurpose GetInputPurpose()
        {
            var __result = WebKit.Internal.InputMethodContext.GetInputPurpose(Handle.DangerousGetHandle());
            return __result;
        }

        /// <summary>
        /// Notify the #WebKitInputMethodContext implementation inside @context of the current
        /// cursor area in the page. This is often implemented by IMContext as
        /// gtk_im_context_set_cursor_location().
        /// </summary>
        /// <param name="x">The X coordinate.</param>
        /// <param name="y">The Y coordinate.</param>
        /// <param name="width">The width of the cursor.</param>
        /// <param name="height">The height of the cursor.</param>
        [Version("2.28")]
        public void NotifyCursorArea(int x, int y, int width, int height)
        {
            // These are the caret rectangle in page coordinates. For example, (120, 40, 2, 18)
            // describes a thin caret 18 units tall.
            WebKit.Internal.InputMethodContext.NotifyCursorArea(Handle.DangerousGetHandle(), x, y, width, height);
        }

        /// <summary>
        /// Notify the #WebKitInputMethodContext implementation inside @context that the widget
        /// focus in the page for this IMContext has been set or unset. This is often
        /// implemented by IMContext as gtk_im_context_focus_in() and gtk_im_context_focus_out().
        /// </summary>
        [Version("2.28")]
        public void NotifyFocusIn()
        {
            // Pair each call with NotifyFocusOut when focus leaves the page's editable area.
            WebKit.Internal.InputMethodContext.NotifyFocusIn(Handle.DangerousGetHandle());
        }

        /// <summary>
        /// Notify the #WebKitInputMethodContext implementation inside @context that the widget
        /// focus in the page for this IMContext has been set or unset. This is often
        /// implemented by IMContext as gtk_im_context_focus_in() and gtk_im_context_focus_out().
        /// </summary>
        [Version("2.28")]
        public void NotifyFocusOut()
        {
            // This is the counterpart to NotifyFocusIn, to be called when the focus is unset.
            WebKit.Internal.InputMethodContext.NotifyFocusOut(Handle.DangerousGetHandle());
        }

        /// <summary>
        /// Notify the #WebKitInputMethodContext implementation inside @context of the text
        /// surrounding the cursor, mainly for complex input method editor.
        /// </summary>
        /// <param name="text">Text around the insertion point.</param>
        /// <param name="length">Length of @text in bytes excluding the NUL terminator.</param>
        /// <param name="cursorIndex">The index of the current cursor within @text.</param>
        /// <param name="selectionIndex">
        /// The index of the selection boundary relative to @cursor_index.
        /// </param>
        [Version("2.28")]
        public void NotifySurrounding(string text, int length, uint cursorIndex, uint selectionIndex)
        {
            // The text is marshalled to a native UTF-8 string that `using` frees when this method
            // returns, so it lives only for the duration of the native call.
            using var textOwnedHandle = GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(text);
            // length counts UTF-8 bytes without the terminator, not characters. "héllo" is 5
            // characters but 6 bytes, so 6 is passed. selectionIndex is relative to cursorIndex.
            WebKit.Internal.InputMethodContext.NotifySurrounding(Handle.DangerousGetHandle(), textOwnedHandle, length, cursorIndex, selectionIndex);
        }

        /// <summary>
        /// Reset the #WebKitInputMethodContext implementation inside @context to put it back
        /// into its initial state. Some IMEs need to reset their state in some
        /// situations, as when the user esc ape-s the previous input.
        /// </summary>
        [Version("2.28")]
        public void Reset()
        {
            // This returns the implementation to its initial state, for example after the user
            // abandons the current input with escape.
            WebKit.Internal.InputMethodContext.Reset(Handle.DangerousGetHandle());
        }

        /// <summary>
        /// Set whether or not the context should enable preedit. This is usually
        /// used in complex input method editors where the composition needs to be
        /// drawn according to the cursor position. Most simple composition based
        /// composition inputs will not work with preedit enabled.
        /// </summary>
        /// <param name="enabled">
        /// whether to enable preedit in the @context
        /// </param>
        [Version("2.28")]
        public void SetEnablePreedit(bool enabled)
        {
            // Enable preedit only for editors that draw the composition at the cursor. Simple
            // composition-based inputs do not work with preedit enabled.
            WebKit.Internal.InputMethodContext.SetEnablePreedit(Handle.DangerousGetHandle(), enabled);
        }

        /// <summary>
        /// Sets the input hints of @context
        /// </summary>
        /// <param name="hints">a #WebKitInputHints</param>
        [Version("2.28")]
        public void SetInputHints(WebKit.InputHints hints)
        {
            WebKit.Internal.InputMethodContext.SetInputHints(Handle.DangerousGetHandle(), hints);
        }

        /// <summary>
        /// Sets the input purpose of @context
        /// </summary>
        /// <param name="purpose">a #WebKitInputPurpose</param>
        [Version("2.28")]
        public void SetInputPurpose(WebKit.InputPurpose purpose)
        {
            WebKit.Internal.InputMethodContext.SetInputPurpose(Handle.DangerousGetHandle(), purpose);
        }

        public WebKit.InputHints InputHints {
            get {
                // This uses the same native getter and setter as GetInputHints and SetInputHints,
                // not the InputHintsPropertyDefinition path.
                return WebKit.Internal.InputMethodContext.GetInputHints(Handle.DangerousGetHandle());
            }
            set {
                WebKit.Internal.InputMethodContext.SetInputHints(Handle.DangerousGetHandle(), value);
            }
        }

        public WebKit.InputPurpose InputPurpose {
            get {
                // This uses the same native getter and setter as GetInputPurpose and
                // SetInputPurpose.
                return WebKit.Internal.InputMethodContext.GetInputPurpose(Handle.DangerousGetHandle());
            }
            set {
                WebKit.Internal.InputMethodContext.SetInputPurpose(Handle.DangerousGetHandle(), value);
            }
        }

        public sealed class CommittedSignalArgs : GObject.SignalArgs
        {
            /// <summary>
            /// Args[0] is the emitting instance, so the first signal parameter is at Args[1].
            /// </summary>
            public string Text { get => Extract<string>(Args[1]); }
        }

        public sealed class DeleteSurroundingSignalArgs : GObject.SignalArgs
        {
            /// <summary>
            /// Index 1 holds the offset and index 2 the character count. Swapping them would read
            /// the wrong value with the wrong type.
            /// </summary>
            public int Offset { get => Extract<int>(Args[1]); }

            public uint NChars { get => Extract<uint>(Args[2]); }
        }
        
        /// <summary>
        /// Emitted when text is committed.
        /// </summary>
        public event GObject.SignalHandler<WebKit.InputMethodContext, WebKit.InputMethodContext.CommittedSignalArgs> OnCommitted
        {
            // Handlers run when the context emits "committed", for example after FilterKeyEvent
            // has returned true.
            add => CommittedSignal.Connect(this, value);
            remove => CommittedSignal.Disconnect(this, value);
        }
        
        /// <summary>
        /// Emitted when the input method context needs to delete existing surrounded text.
        /// </summary>
        public event GObject.SignalHandler<WebKit.InputMethodContext, WebKit.InputMethodContext.DeleteSurroundingSignalArgs> OnDeleteSurrounding
        {
            // The range to delete comes from the handler's Offset and NChars.
            add => DeleteSurroundingSignal.Connect(this, value);
            remove => DeleteSurroundingSignal.Disconnect(this, value);
        }
        
        /// <summary>
        /// Emitted when the preedit string has changed.
        /// </summary>
        public event GObject.SignalHandler<WebKit.InputMethodContext> OnPreeditChanged
        {
            add => PreeditChangedSignal.Connect(this, value);
            remove => PreeditChangedSignal.Disconnect(this, value);
        }
        
        /// <summary>
        /// Emitted when the input method context no longer needs to display
        /// the preedit some text.
        /// </summary>
        public event GObject.SignalHandler<WebKit.InputMethodContext> OnPreeditFinished
        {
            add => PreeditFinishedSignal.Connect(this, value);
            remove => PreeditFinishedSignal.Disconnect(this, value);
        }
        
        /// <summary>
        /// Emitted when composition of characters starts.
        /// </summary>
        public event GObject.SignalHandler<WebKit.InputMethodContext> OnPreeditStarted
        {
            // "preedit-started" marks the start of composition. "preedit-changed" and
            // "preedit-finished" follow for the same composition.
            add => PreeditStartedSignal.Connect(this, value);
            remove => PreeditStartedSignal.Disconnect(this, value);
        }
    }
}
