#nullable enable
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;


namespace WebKit
{
    /// <summary>
    /// Holds information about the element on which the hit test was performed.
    /// </summary>
    [GObject.HandleAttribute<WebKit.Internal.HitTestResultHandle>]
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public sealed class HitTestResult : GObject.Object, GObject.GTypeProvider, GObject.InstanceFactory
    {
        /// <summary>
        /// Each first string must match the native GObject property name exactly, and the second
        /// names the managed property it backs.
        /// </summary>
        public static readonly GObject.Property<uint, WebKit.HitTestResult> ContextPropertyDefinition = new GObject.Property<uint, WebKit.HitTestResult>("context", "Context");
        
        public static readonly GObject.Property<string, WebKit.HitTestResult> ImageUriPropertyDefinition = new GObject.Property<string, WebKit.HitTestResult>("image-uri", "ImageUri");
        
        public static readonly GObject.Property<string, WebKit.HitTestResult> LinkLabelPropertyDefinition = new GObject.Property<string, WebKit.HitTestResult>("link-label", "LinkLabel");
        
        public static readonly GObject.Property<string, WebKit.HitTestResult> LinkTitlePropertyDefinition = new GObject.Property<string, WebKit.HitTestResult>("link-title", "LinkTitle");
        
        public static readonly GObject.Property<string, WebKit.HitTestResult> LinkUriPropertyDefinition = new GObject.Property<string, WebKit.HitTestResult>("link-uri", "LinkUri");
        
        public static readonly GObject.Property<string, WebKit.HitTestResult> MediaUriPropertyDefinition = new GObject.Property<string, WebKit.HitTestResult>("media-uri", "MediaUri");

        /// <summary>
        /// Constructs a new GObject
        /// </summary>
        /// <param name="handle">The specific handle to construct the GObject with</param>
        protected internal HitTestResult(WebKit.Internal.HitTestResultHandle handle) : base(handle) {}

        /// <summary>
        /// Allow derived classes (e.g. user defined classes) to create a strong .NET instance
        /// which points to a new unowned native object. The native object will be created with the provided constructArguments.
        /// Note: Rather than calling this constructor directly, this is handled by <see cref="GObject.Object.New"/>
        /// </summary>
        [Obsolete("Regular C# constructors on native classes will be removed in a future version. Please see the linked documentation for more details. It contains scenarios and possible solutions to prepare for the upcoming changes.", DiagnosticId = "GirCore1007", UrlFormat = "https://gircore.github.io/docs/integration/diagnostic/1007.html")]
        public HitTestResult(params GObject.ConstructArgument[] constructArguments) : this(CreateLegacy(constructArguments)) {}

        /// <summary>
        /// This constructor is required to keep legacy APIs alive. Do not use it.
        /// </summary>
        /// <param name="data">Creation data</param>
        [Obsolete("This constructor is a workaround to keep legacy APIs alive. Do not use it.")]
        protected HitTestResult(GObject.CreationData data) : base(data) {}

        /// <summary>
        /// Consumes already initialized native object handle. The instance will be strong
        /// You can use this method to create type safe subclasses which represent a native type.
        /// </summary>
        /// <param name="constructArguments">Construct arguments</param>
        public static new WebKit.HitTestResult NewWithProperties(GObject.ConstructArgument[] constructArguments)
        {
            // The object is created with HitTestResult's own GType, so every construct argument
            // must name a property this type has.
            return CreateInstance(GObject.Internal.Object.NewWithProperties(GetGType(), constructArguments));
        }

        /// <summary>
        /// Allows instantiation of otherwise abstract classes. The typical use case is 
        /// generic factory methods where the type (e.g. T : GObject) is only known at runtime.
        /// The actual native type will be derived from the provided pointer and the procided T will be used as
        /// a cast class. That means:
        /// 1. typeof(<see cref="GObject.Object"/>) will create a new instance of the most derived type for the native object.
        /// 2. typeof(<see cref="MyWidget"/>) will throw an exception if the native pointer type is not of that type.
        /// </summary>
        /// <param name="ptr">Pointer to native object.</param>
        /// <param name="ownsHandle">Ownership hint. Set to true if the GBoxed is owner of the given native handle (e.g. you create the object with `g_object_new`) Set to false if the the GBoxed is not owner of the given native handle (e.g. get a singleton object.)</param>
        /// <returns>Returns a type safe object (boxed record) which represents the given native handle.</returns>
        public new static WebKit.HitTestResult NewFromPointer(IntPtr ptr, bool ownsHandle)
        {
            // The cast throws InvalidCastException if the wrapper found or created for ptr is not
            // a HitTestResult.
            return (WebKit.HitTestResult) GObject.Internal.InstanceWrapper.WrapHandle<WebKit.HitTestResult>(ptr, ownsHandle);
        }
        
        private static WebKit.HitTestResult CreateInstance(IntPtr ptr)
        {
            var instance = new WebKit.HitTestResult(new WebKit.Internal.HitTestResultHandle(ptr));
            // The toggle reference must be added before the Unref below. In the other order the
            // creation reference would be the last one, and dropping it would destroy the native
            // object.
            GObject.Internal.InstanceCache.AddToggleRef(instance);
            // This drops the reference returned by object creation. From here the toggle reference
            // alone keeps the native object alive while the wrapper needs it.
            GObject.Internal.Object.Unref(ptr);
            return instance;
        }
        
        private static GObject.CreationData CreateLegacy(GObject.ConstructArgument[] arguments)
        {
            // This is the same handover as CreateInstance, but deferred. The managed instance only
            // exists once the base constructor has run, so the toggle reference and Unref wait for
            // Setup.
            var handle = new WebKit.Internal.HitTestResultHandle(GObject.Internal.Object.NewWithProperties(GetGType(), arguments));
            return new GObject.CreationData() {
                Handle = handle,
                Setup = obj => 
                {
                    // As in CreateInstance, the toggle reference precedes the Unref so the count
                    // never reaches zero in between.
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
        public static new GObject.Type GetGType() {
            var __result = WebKit.Internal.HitTestResult.GetGType();
            return (GObject.Type) __result;
        }

        /// <summary>
        /// The ownership flag is ignored and no Unref follows, unlike CreateInstance, so a
        /// reference the caller holds stays with the caller.
        /// </summary>
        static object GObject.InstanceFactory.Create(IntPtr ptr, bool _)
        {
            var instance = new WebKit.HitTestResult(new WebKit.Internal.HitTestResultHandle(ptr));
            GObject.Internal.InstanceCache.AddToggleRef(instance);
            return instance;
        }

        /// <summary>
        /// Returns whether this hit test result context is a editable area.
        /// </summary>
        /// <returns>
        /// %TRUE if the hit test result context is a editable area,
        /// or %FALSE otherwise
        /// </returns>
        public bool ContextIsEditable()
        {
            // A link around an image can make both ContextIsLink and ContextIsImage return true,
            // as the image getter's note describes.
            var __result = WebKit.Internal.HitTestResult.ContextIsEditable(Handle.DangerousGetHandle());
            return __result;
        }

        /// <summary>
        /// Returns whether this hit test result context is a image.
        /// </summary>
        /// <returns>
        /// %TRUE if the hit test result context is an image,
        /// or %FALSE otherwise
        /// </returns>
        public bool ContextIsImage()
        {
            var __result = WebKit.Internal.HitTestResult.ContextIsImage(Handle.DangerousGetHandle());
            return __result;
        }

        /// <summary>
        /// Returns whether this hit test result context is a link.
        /// </summary>
        /// <returns>
        /// %TRUE if the hit test result context is a link,
        /// or %FALSE otherwise
        /// </returns>
        public bool ContextIsLink()
        {
            var __result = WebKit.Internal.HitTestResult.ContextIsLink(Handle.DangerousGetHandle());
            return __result;
        }

        /// <summary>
        /// Returns whether this hit test result context is a media.
        /// </summary>
        /// <returns>
        /// %TRUE if the hit test result context is a media,
        /// or %FALSE otherwise
        /// </returns>
        public bool ContextIsMedia()
        {
            var __result = WebKit.Internal.HitTestResult.ContextIsMedia(Handle.DangerousGetHandle());
            return __result;
        }

        /// <summary>
        /// Returns whether this hit test result context is a scrollbar.
        /// </summary>
        /// <returns>
        /// %TRUE if the hit test result context is a scrollbar,
        /// or %FALSE otherwise
        /// </returns>
        public bool ContextIsScrollbar()
        {
            var __result = WebKit.Internal.HitTestResult.ContextIsScrollbar(Handle.DangerousGetHandle());
            return __result;
        }

        /// <summary>
        /// Returns whether this hit test result context is a text selection.
        /// </summary>
        /// <returns>
        /// %TRUE if the hit test result context is a selection,
        /// or %FALSE otherwise
        /// </returns>
        [Version("2.8")]
        public bool ContextIsSelection()
        {
            var __result = WebKit.Internal.HitTestResult.ContextIsSelection(Handle.DangerousGetHandle());
            return __result;
        }

        /// <summary>
        /// Gets the #WebKitHitTestResultContext bitmask indicating the hit test context.
        /// e.g. if it's an image, a link or selected text.
        /// </summary>
        /// <returns>
        /// A #WebKitHitTestResultContext bitmask with the type of context (link, image, media,
        /// selection or edition) or zero if nothing is found.
        /// </returns>
        public uint GetContext()
        {
            // The result is a bitmask that may carry several flags at once and is zero when
            // nothing was found. Test individual bits instead of comparing the whole value.
            var __result = WebKit.Internal.HitTestResult.GetContext(Handle.DangerousGetHandle());
            return __result;
        }

        /// <summary>
        /// Gets the URI of the referenced image if the current hit test's
        /// context indicates it's an image, often along with #WEBKIT_HIT_TEST_RESULT_CONTEXT_LINK.
        /// </summary>
        /// <returns>
        /// The URI of the referenced image.
        /// </returns>
        public string GetImageUri()
        {
            // The result is converted as a non-nullable string. Read it only when ContextIsImage
            // is true, since the URI refers to an image context.
            var __result = ((GLib.Internal.NonNullableUtf8StringHandle) WebKit.Internal.HitTestResult.GetImageUri(Handle.DangerousGetHandle())).ConvertToString();
            return __result;
        }

        /// <summary>
        /// Gets the label of the referenced link if the current hit test's
        /// #WebKitHitTestResult:context indicates a link.
        /// </summary>
        /// <returns>
        /// The label of the referenced link.
        /// </returns>
        public string GetLinkLabel()
        {
            // The label refers to a link, so check ContextIsLink first.
            var __result = ((GLib.Internal.NonNullableUtf8StringHandle) WebKit.Internal.HitTestResult.GetLinkLabel(Handle.DangerousGetHandle())).ConvertToString();
            return __result;
        }

        /// <summary>
        /// Gets the title of the referenced link if the current hit test's
        /// #WebKitHitTestResult:context indicates a link.
        /// </summary>
        /// <returns>
        /// The title of the referenced link.
        /// </returns>
        public string GetLinkTitle()
        {
            // The title refers to a link, so check ContextIsLink first.
            var __result = ((GLib.Internal.NonNullableUtf8StringHandle) WebKit.Internal.HitTestResult.GetLinkTitle(Handle.DangerousGetHandle())).ConvertToString();
            return __result;
        }

        /// <summary>
        /// Gets the URI of the referenced link if the current hit test's #WebKitHitTestResult:context
        /// indicates a link.
        /// </summary>
        /// <returns>
        /// The URI of the referenced link.
        /// </returns>
        public string GetLinkUri()
        {
            // The URI refers to a link, so check ContextIsLink first.
            var __result = ((GLib.Internal.NonNullableUtf8StringHandle) WebKit.Internal.HitTestResult.GetLinkUri(Handle.DangerousGetHandle())).ConvertToString();
            return __result;
        }

        /// <summary>
        /// Gets the URI of the referenced media if the current hit test's
        /// #WebKitHitTestResult:context indicates a media element.
        /// </summary>
        /// <returns>
        /// The URI of the referenced media.
        /// </returns>
        public string GetMediaUri()
        {
            // The URI refers to a media element, so check ContextIsMedia first.
            var __result = ((GLib.Internal.NonNullableUtf8StringHandle) WebKit.Internal.HitTestResult.GetMediaUri(Handle.DangerousGetHandle())).ConvertToString();
            return __result;
        }

        public uint Context {
            get {
                // This calls the native getter directly instead of using
                // ContextPropertyDefinition, so it returns exactly what GetContext returns.
                return WebKit.Internal.HitTestResult.GetContext(Handle.DangerousGetHandle());
            }
        }

        public string ImageUri
        {
            get
            {
                // This and the string properties below are read through the GObject property
                // system by name ("image-uri" and so on), unlike Context.
                return ImageUriPropertyDefinition.Get(this);
            }
        }

        public string LinkLabel
        {
            get
            {
                return LinkLabelPropertyDefinition.Get(this);
            }
        }

        public string LinkTitle
        {
            get
            {
                return LinkTitlePropertyDefinition.Get(this);
            }
        }

        public string LinkUri
        {
            get
            {
                return LinkUriPropertyDefinition.Get(this);
            }
        }

        public string MediaUri
        {
            get
            {
                return MediaUriPropertyDefinition.Get(this);
            }
        }
    }
}
