#nullable enable
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using static GObject.Internal.AffirmationHelper;

namespace WebKit;

/// <summary>
/// Managed wrapper around the engine's find controller for one web view. The platform attributes
/// mark it as unsupported on macOS and Windows, so the platform analyzer warns callers that target
/// those systems.
/// </summary>
[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
[global::GObject.HandleAttribute<global::WebKit.Internal.FindControllerHandle>]
public sealed class FindController : global::GObject.Object, global::GObject.GTypeProvider, global::GObject.InstanceFactory
{
	/// <summary>
	/// Wraps an existing handle without changing the native reference count. The reference
	/// bookkeeping happens in CreateInstance, in the Setup step of CreateLegacy, or in the instance
	/// factory.
	/// </summary>
	protected internal FindController(global::WebKit.Internal.FindControllerHandle handle) : base(handle)
	{
	}

	[global::System.Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
	protected FindController(global::GObject.CreationData data): base(data)
	{
	}

	/// <summary>
	/// Constructs a new instance of <see cref="FindController" />
	/// <para>This overload takes an array of structs directly and might be more performant in the future. For now, it just redirects to the other overload.</para>
	/// </summary>
	/// <param name="constructArguments">List of properties</param>
	[global::System.Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId="GirCore1007", UrlFormat="https://gircore.github.io/docs/integration/diagnostic/1007.html")]
	public FindController(params global::GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments))
	{
	}

	/// <summary>
	/// Constructs a new GObject instance of type <see cref="FindController" /> with the provided properties.
	/// <returns>A new GObject instance of type <see cref="FindController" /></returns>
	/// </summary>
	/// <param name="constructArguments">List of <see cref="ConstructArgument" /> or property names and values.</param>
	public static global::WebKit.FindController NewWithProperties(global::GObject.ConstructArgument[] constructArguments)
	{
		// The pointer carries the initial reference from object creation, and CreateInstance takes
		// that reference over.
		var ptr = global::GObject.Internal.Object.NewWithProperties(
			objectType: GetGType(),
			constructArguments: constructArguments
		);
		return CreateInstance(ptr);
	}

	/// <summary>
	/// Constructs a new GObject instance of type <see cref="FindController" /> from a provided native pointer.
	/// <para>When you already got an instance for this pointer, the existing will be returned.</para>
	/// <returns>A instance for the provided pointer.</returns>
	/// </summary>
	/// <param name="ptr">The native pointer the instance should be returned for.</param>
	/// <param name="ownsHandle">Whether or not ownership of the ptr should be taken or not.</param>
	public static new global::WebKit.FindController? NewFromPointer(nint ptr, bool ownsHandle)
	{
		// Goes through the instance cache, so a pointer that already has a wrapper gets the same
		// managed object back.
		return (global::WebKit.FindController) global::GObject.Internal.InstanceWrapper.WrapHandle<global::WebKit.FindController>(ptr, ownsHandle);
	}

	/// <summary>
	/// Turns a freshly created native object into its managed wrapper. After this method returns,
	/// the toggle reference is what keeps the native object alive.
	/// </summary>
	private static global::WebKit.FindController CreateInstance(nint ptr)
	{
		var target = new global::WebKit.FindController(new global::WebKit.Internal.FindControllerHandle(ptr));
		// The toggle reference must be added before the creation reference is dropped. In the
		// other order the count could reach zero and free the object while the wrapper still
		// points at it.
		global::GObject.Internal.InstanceCache.AddToggleRef(target);
		global::GObject.Internal.Object.Unref(ptr);
		return target;
	}

	/// <summary>
	/// Legacy constructor path. The native object has to exist before the base constructor runs,
	/// but the toggle reference needs the managed wrapper. That step is therefore deferred to
	/// Setup, which receives the finished wrapper.
	/// </summary>
	private static global::GObject.CreationData CreateLegacy(global::GObject.ConstructArgument[] arguments)
	{

		var wrapped = new global::WebKit.Internal.FindControllerHandle(
			global::GObject.Internal.Object.NewWithProperties(
				objectType: GetGType(),
				constructArguments: arguments
			)
		);

		return new global::GObject.CreationData
		{
			Handle = wrapped,
			Setup = (obj) => {
				// Same order as in CreateInstance: add the toggle reference first, then drop the
				// reference returned by NewWithProperties.
				global::GObject.Internal.InstanceCache.AddToggleRef(obj);
				global::GObject.Internal.Object.Unref(obj.Handle.DangerousGetHandle());
			},
		};
	}
	public static new GObject.Type GetGType() => (GObject.Type) global::WebKit.Internal.FindController.GetGType();
	/// <summary>
	/// Wraps a native pointer that was not created through NewWithProperties. Unlike
	/// CreateInstance, it drops no reference after adding the toggle reference.
	/// </summary>
	static object global::GObject.InstanceFactory.Create(nint ptr, bool ownsHandle)
	{
		var target = new global::WebKit.FindController(new global::WebKit.Internal.FindControllerHandle(ptr));
		global::GObject.Internal.InstanceCache.AddToggleRef(target);
		return target;
	}



	/// <summary>
	/// Counts the number of times *`search_text`* is found in the [class@WebKit.WebView] for the `WebKitFindController`. Instead of
	/// searching and highlighting matches, this method only counts the number of matches and passes the value
	/// to `WebKitFindController::counted-matches` signal, which is emitted when the count operation finishes. Call
	/// [method@WebKit.FindController.search] passing %WEBKIT_FIND_OPTIONS_COUNT_ONLY as find option instead of this method to also count matches.
	/// </summary>
	/// <param name="self">a `WebKitFindController`</param>
	/// <param name="searchText">the text to search for</param>
	/// <param name="findOptions">options to refine search behavior, a bitmask of `WebKitFindOptions`</param>
	/// <param name="maxMatchCount">maximum number of matches to be found</param>
	public void CountMatches(string searchText, uint findOptions, uint maxMatchCount){
		// The UTF-8 copy of searchText is released by the using declaration when the method
		// returns. The count is not returned here; it arrives later through OnCountedMatches.
		using var searchText_native = global::GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(searchText);
		global::WebKit.Internal.FindController.CountMatches(Handle.DangerousGetHandle(), searchText_native, findOptions, maxMatchCount);
	}




	/// <param name="self">a `WebKitFindController`</param>
	public uint GetMaxMatchCount(){
		// Calls the same native getter as the MaxMatchCount property.
		var result = global::WebKit.Internal.FindController.GetMaxMatchCount(Handle.DangerousGetHandle());
		return result;
	}






	/// <param name="self">a `WebKitFindController`</param>
	public uint GetOptions(){
		// Returns the raw option bits as a uint. The Options property reads the "options" GObject
		// property and returns it typed as FindOptions.
		var result = global::WebKit.Internal.FindController.GetOptions(Handle.DangerousGetHandle());
		return result;
	}

	/// <param name="self">a `WebKitFindController`</param>
	public string GetSearchText(){
		var result = global::WebKit.Internal.FindController.GetSearchText(Handle.DangerousGetHandle());
		// The native string is converted into a managed string before it is returned.
		return result.ConvertToString();
	}

	/// <summary>
	/// Gets the [class@WebKit.WebView] associated to *`find_controller`*.
	/// </summary>
	/// <param name="self">a `WebKitFindController`</param>
	public global::WebKit.WebView GetWebView(){
		var result = global::WebKit.Internal.FindController.GetWebView(Handle.DangerousGetHandle());
		// With ownsHandle false, the wrapper does not take over the returned pointer. If a wrapper
		// for the same view is already cached, that one is returned.
		return (global::WebKit.WebView) global::GObject.Internal.InstanceWrapper.WrapHandle<global::WebKit.WebView>(result, false);
	}


	/// <summary>
	/// Looks for the string *`search_text`* in the [class@WebKit.WebView] for the `WebKitFindController`, highlights the matching strings
	/// (see [method@WebKit.FindController.search_set_highlight_text])
	/// and is able to traverse the results (see [method@WebKit.FindController.search_next] and [method@WebKit.FindController.search_previous]).
	/// The number of maximum matches can be specified and additional search options can be passed (see [enum@WebKit.FindOptions]).
	/// </summary>
	/// <param name="self">a `WebKitFindController`</param>
	/// <param name="searchText">the text to search for</param>
	/// <param name="findOptions">options to refine search behavior, a bitmask of `WebKitFindOptions`</param>
	/// <param name="maxMatchCount">maximum number of matches to be found</param>
	public void Search(string searchText, uint findOptions, uint maxMatchCount){
		// Results are not returned here; they are reported through OnFoundText or
		// OnFailedToFindText. The UTF-8 copy of searchText is released when the method returns.
		using var searchText_native = global::GLib.Internal.NonNullableUtf8StringOwnedHandle.Create(searchText);
		global::WebKit.Internal.FindController.Search(Handle.DangerousGetHandle(), searchText_native, findOptions, maxMatchCount);
	}

	/// <summary>
	/// Finish a pending search operation on *`find_controller`*.
	/// </summary>
	/// <param name="self">a `WebKitFindController`</param>
	public void SearchFinish(){
		// According to the MaxMatchCount documentation, this continues looking for matches after a
		// search stopped at the maximum match count.
		global::WebKit.Internal.FindController.SearchFinish(Handle.DangerousGetHandle());
	}
	/// <param name="self">a `WebKitFindController`</param>
	public void SearchNext(){
		global::WebKit.Internal.FindController.SearchNext(Handle.DangerousGetHandle());
	}
	/// <param name="self">a `WebKitFindController`</param>
	public void SearchPrevious(){
		global::WebKit.Internal.FindController.SearchPrevious(Handle.DangerousGetHandle());
	}
	/// <summary>
	/// The maximum number of matches to search.
	/// <para>By default the search will stop when this number is reached. Call [method@WebKit.FindController.search_finish] to look for more matches.</para>
	/// </summary>
	public uint MaxMatchCount{
		// No setter is exposed on this property. Search and CountMatches take the limit as their
		// maxMatchCount argument.
		get {
			return global::WebKit.Internal.FindController.GetMaxMatchCount(Handle.DangerousGetHandle());
		}
	}
	/// <summary>
	/// The options used when searching text.
	/// </summary>
	public global::WebKit.FindOptions Options {
		
		// Reads the "options" property through the GObject property system, not through the native
		// getter that GetOptions uses.
		get => OptionsPropertyDefinition.Get(this);
		
	}

	/// <summary>
	/// The current text to search.
	/// </summary>
	public string Text {
		
		// Reads the "text" property by name. GetSearchText returns the same text through its own
		// native getter.
		get => TextPropertyDefinition.Get(this);
		
	}

	/// <summary>
	/// The WebKitWebView which associated to the WebKitFindController.
	/// </summary>
	public global::WebKit.WebView WebView {
		
		// Reads the "web-view" property by name, not through the native getter that GetWebView
		// uses.
		get => WebViewPropertyDefinition.Get(this);
		
	}

	/// <summary>
	/// This signal is emitted when the number of matches for a search operation is counted on *`find_controller`*.
	/// It may be emitted after calling [method@WebKit.FindController.search] with the
	/// %WEBKIT_FIND_OPTIONS_COUNT_ONLY find option or [method@WebKit.FindController.count_matches].
	/// </summary>
	public event global::GObject.SignalHandler<global::WebKit.FindController, global::WebKit.FindController.CountedMatchesSignalArgs> OnCountedMatches { add => CountedMatchesSignal.Connect(this, value, false); remove => CountedMatchesSignal.Disconnect(this, value); }
	/// <summary>
	/// This signal is emitted when a search operation does not find
	/// any result on *`find_controller`*.
	/// </summary>
	public event global::GObject.SignalHandler<global::WebKit.FindController> OnFailedToFindText { add => FailedToFindTextSignal.Connect(this, value, false); remove => FailedToFindTextSignal.Disconnect(this, value); }
	/// <summary>
	/// This signal is emitted when a search operation finds a match for the
	/// string being searched for on *`find_controller`*.
	/// </summary>
	public event global::GObject.SignalHandler<global::WebKit.FindController, global::WebKit.FindController.FoundTextSignalArgs> OnFoundText { add => FoundTextSignal.Connect(this, value, false); remove => FoundTextSignal.Disconnect(this, value); }
	/// <summary>
	/// MaxMatchCount Property's Definition. For more information, <see href="https://docs.gtk.org/gobject/class.Object.html#class-properties" />
	/// </summary>
	public static readonly GObject.Property<uint, WebKit.FindController> MaxMatchCountPropertyDefinition = new GObject.Property<uint, WebKit.FindController>("max-match-count", "MaxMatchCount");
	/// <summary>
	/// Options Property's Definition. For more information, <see href="https://docs.gtk.org/gobject/class.Object.html#class-properties" />
	/// </summary>
	public static readonly GObject.Property<global::WebKit.FindOptions, WebKit.FindController> OptionsPropertyDefinition = new GObject.Property<global::WebKit.FindOptions, WebKit.FindController>("options", "Options");
	/// <summary>
	/// Text Property's Definition. For more information, <see href="https://docs.gtk.org/gobject/class.Object.html#class-properties" />
	/// </summary>
	public static readonly GObject.Property<string, WebKit.FindController> TextPropertyDefinition = new GObject.Property<string, WebKit.FindController>("text", "Text");
	/// <summary>
	/// WebView Property's Definition. For more information, <see href="https://docs.gtk.org/gobject/class.Object.html#class-properties" />
	/// </summary>
	public static readonly GObject.Property<global::WebKit.WebView, WebKit.FindController> WebViewPropertyDefinition = new GObject.Property<global::WebKit.WebView, WebKit.FindController>("web-view", "WebView");
	/// <summary>
	/// CountedMatches Signal's Definition. For more information, <see href="https://docs.gtk.org/gobject/signal.Object.html" />
	/// </summary>
	public static readonly GObject.Signal<WebKit.FindController, CountedMatchesSignalArgs> CountedMatchesSignal = new GObject.Signal<WebKit.FindController, CountedMatchesSignalArgs>("counted-matches", "OnCountedMatches");
	/// <summary>
	/// FailedToFindText Signal's Definition. For more information, <see href="https://docs.gtk.org/gobject/signal.Object.html" />
	/// </summary>
	public static readonly GObject.Signal<WebKit.FindController> FailedToFindTextSignal = new GObject.Signal<WebKit.FindController>("failed-to-find-text", "OnFailedToFindText");
	/// <summary>
	/// FoundText Signal's Definition. For more information, <see href="https://docs.gtk.org/gobject/signal.Object.html" />
	/// </summary>
	public static readonly GObject.Signal<WebKit.FindController, FoundTextSignalArgs> FoundTextSignal = new GObject.Signal<WebKit.FindController, FoundTextSignalArgs>("found-text", "OnFoundText");
	/// <summary>
	/// Signal arguments available for the CountedMatchesSignal
	/// <para>
	/// GObject.Signal Declaration: <c>void user_function (WebKit.FindController sender, uint matchCount, IntPtr gdata);</c>
	/// GObject.SignalHandler Declaration: <c>void user_function (WebKit.FindController sender, WebKit.FindController.CountedMatchesSignalArgs args);</c>
	/// </para>
	/// </summary>
	public sealed class CountedMatchesSignalArgs : global::GObject.SignalArgs
	{
		/// <summary>
		/// The number of matches found.
		/// </summary>
		public uint MatchCount {
			// Args[0] holds the sender, so the match count sits at Args[1], as in the signal
			// declaration above.
			get => GObject.SignalArgs.Extract<uint>(Args[1]);
		}
	}

	/// <summary>
	/// Signal arguments available for the FoundTextSignal
	/// <para>
	/// GObject.Signal Declaration: <c>void user_function (WebKit.FindController sender, uint matchCount, IntPtr gdata);</c>
	/// GObject.SignalHandler Declaration: <c>void user_function (WebKit.FindController sender, WebKit.FindController.FoundTextSignalArgs args);</c>
	/// </para>
	/// </summary>
	public sealed class FoundTextSignalArgs : global::GObject.SignalArgs
	{
		/// <summary>
		/// The number of matches found.
		/// </summary>
		public uint MatchCount {
			// As in CountedMatchesSignalArgs, the sender is Args[0] and the match count is
			// Args[1].
			get => GObject.SignalArgs.Extract<uint>(Args[1]);
		}
	}

}
