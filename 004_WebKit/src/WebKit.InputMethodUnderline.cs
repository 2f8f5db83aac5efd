#nullable enable
using System;
using System.Runtime.Versioning;
using System.Diagnostics.CodeAnalysis;


namespace WebKit
{
    /// <summary>
    /// Opaque data structure representing a preedit underline.
    /// </summary>
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    public sealed class InputMethodUnderline : GLib.BoxedRecord, GObject.GTypeProvider, GObject.InstanceFactory, System.IEquatable<InputMethodUnderline>
   , System.IDisposable
    {
        /// <summary>
        /// Get the InputMethodUnderline handle
        /// </summary>
        public WebKit.Internal.InputMethodUnderlineOwnedHandle Handle {get;}
        
        /// <summary>
        /// Constructs a new boxed record
        /// </summary>
        /// <param name="handle">The specific handle to construct the boxed record with</param>
        public InputMethodUnderline(WebKit.Internal.InputMethodUnderlineOwnedHandle handle)
        {
            // The wrapper adopts this handle, and Dispose later disposes this same handle.
            Handle = handle;
            // This must follow the assignment because it acts on Handle.
            Handle.SetMemoryPressure();
        }
        static object GObject.InstanceFactory.Create(IntPtr handle, bool ownsHandle)
        {
            // Both branches produce the owned handle type. ownsHandle only decides whether the
            // pointer is adopted directly or passed through FromUnowned.
            return new InputMethodUnderline(ownsHandle ? new WebKit.Internal.InputMethodUnderlineOwnedHandle(handle) : WebKit.Internal.InputMethodUnderlineOwnedHandle.FromUnowned(handle));
        }

        /// <summary>
        /// Create a new #WebKitInputMethodUnderline. The underline created is set to
        /// be single underline, with black color and without highlight.
        /// </summary>
        /// <param name="startOffset">The start offset of the #WebKitInputMethodUnderline. It will be<br></br>
        /// relative to the first character in the #WebKitInputMethodContext:preedit<br></br>
        /// string and it is measured in characters, not in bytes.</param>
        /// <param name="endOffset">The end offset of the #WebKitInputMethodUnderline. <paramref name="endOffset"/><br></br>
        /// should always be greater than <paramref name="startOffset"/>. It will be relative<br></br>
        /// to the first character in #WebKitInputMethodContext:preedit string and<br></br>
        /// is measured in characters, not in bytes.</param>
        /// <returns>A new #WebKitInputMethodUnderline.</returns>
        [Version("2.28")]
        public static WebKit.InputMethodUnderline New(uint startOffset, uint endOffset)
        {
            // Offsets count characters of the preedit string, not bytes, and endOffset must be
            // greater than startOffset. Underlining the second character of a three-character
            // preedit uses 1 and 2, even when each character takes three bytes. The new underline
            // is single, black and without highlight.
            var __result = WebKit.Internal.InputMethodUnderline.New(startOffset, endOffset);
            return new WebKit.InputMethodUnderline(__result);
        }

        public static new GObject.Type GetGType() 
        {
            var __result = WebKit.Internal.InputMethodUnderline.GetGType();
            return (GObject.Type) __result;
        }

        /// <summary>
        /// Make a copy of the #WebKitInputMethodUnderline.
        /// </summary>
        /// <returns>
        /// A copy of this underline. Use webkit_input_method_underline_free() when finished using it.
        /// </returns>
        [Version("2.28")]
        public WebKit.InputMethodUnderline Copy()
        {
            // The copy gets its own handle and wrapper, so disposing one wrapper does not dispose
            // the other's handle.
            var __result = WebKit.Internal.InputMethodUnderline.Copy(Handle);
            return new WebKit.InputMethodUnderline(__result);
        }

        /// <summary>
        /// Free the resources of the #WebKitInputMethodUnderline.
        /// </summary>
        [Version("2.28")]
        public void Free()
        {
            WebKit.Internal.InputMethodUnderline.Free(Handle);
        }

        /// <summary>
        /// Set the underline color of the #WebKitInputMethodUnderline.
        /// </summary>
        /// <param name="rgba">A color.</param>
        [Version("2.28")]
        public void SetColor(Gdk.RGBA? rgba)
        {
            // A null rgba does not throw here. It reaches the native call as a null handle.
            WebKit.Internal.InputMethodUnderline.SetColor(Handle, (Gdk.Internal.RGBAHandle?) rgba?.Handle ?? Gdk.Internal.RGBAUnownedHandle.NullHandle);
        }

        /// <summary>
        /// Gets the underlying raw handle.
        /// The raw handle represents an unsafe C pointer. 
        /// Use raw handles with caution.
        /// </summary>
        /// <returns>The raw handle</returns>
        IntPtr GLib.BoxedRecord.GetHandle()
        {
            return Handle.DangerousGetHandle();
        }

        /// <summary>
        /// Checks if <see cref="InputMethodUnderline"/> instances are equal.
        /// </summary>
        /// <param name="other">The other instance to check equality with.</param>
        /// <returns>True if the other <see cref="InputMethodUnderline"/> instance is equal to this instance.</returns>
        public bool Equals(InputMethodUnderline other)
        {
            if (other is null)
                return false;
            if (object.ReferenceEquals(this, other))
                return true;
            // Equality is by handle only, never by offsets or color.
            return Handle.Equals(other.Handle);
        }
        
        /// <summary>
        /// Checks if an object is equal to this <see cref="InputMethodUnderline"/> instance.
        /// </summary>
        /// <param name="obj">The other object</param>
        /// <returns>True if the given other object is equal to this instance.</returns>
        public override bool Equals(object? obj)
        {
            if (object.ReferenceEquals(this, obj))
                return true;
            return obj is InputMethodUnderline x && Equals(x);
        }
        
        /// <summary>
        /// Returns the hash code for this <see cref="InputMethodUnderline"/>
        /// </summary>
        /// <returns>The computed hash code.</returns>
        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }

        /// <summary>
        /// Releases all resources used by this <see cref="InputMethodUnderline"/> instance.
        /// </summary>
        public void Dispose()
        {
            Handle.Dispose();
        }
    }
}
