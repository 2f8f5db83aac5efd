/*
 * Turns a borrowed native array of WebViewClassData structs into managed WebViewClass objects.
 * Each element is duplicated with WebViewClassUnownedHandle.Copy into its own GLib block, so no
 * returned object points into the source array. The array handle never frees what it points at.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal {
	public abstract class WebViewClassArrayHandle : SafeHandle {
		public sealed override bool IsInvalid { 
			get {
				return handle == IntPtr.Zero;
			}
		}
		
		protected WebViewClassArrayHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle)
		{
		}
	}
	public class WebViewClassArrayUnownedHandle : WebViewClassArrayHandle {
		static WebViewClassArrayUnownedHandle nullHandle = null;
		public static WebViewClassArrayUnownedHandle NullHandle {
			get {
				return nullHandle ?? (nullHandle = new WebViewClassArrayUnownedHandle ());
			}
		}
		int length;
		internal WebViewClassArrayUnownedHandle () : base (false)
		{
		}
		
		public WebViewClassArrayUnownedHandle (IntPtr ptr, int length) : base (false)
		{
			this.length = length;
			SetHandle (ptr);
		}
		public WebKit.WebViewClass[] ToArray (int length)
		{
			return ToNullableArray (length) ?? throw new System.InvalidOperationException ("Handle is invalid");
		}
		public WebKit.WebViewClass[] ToNullableArray (int length)
		{
			if (IsInvalid)
				return null;
			var ret = new WebKit.WebViewClass [length];
			var ptr = handle;
			for (int i = 0; i < length; i++) {
				WebViewClassOwnedHandle val = new WebViewClassUnownedHandle (ptr).Copy ();
				ret [i] = new WebKit.WebViewClass (val);
				// The stride is the marshalled size: for a 24-byte struct and length 2, elements
				// sit at handle and handle+24.
				ptr += Marshal.SizeOf<WebViewClassData>();
			}
			return ret;
		}
		protected override bool ReleaseHandle ()
		{
			throw new System.Exception ("UnownedHandle must not be freed");
		}
	}
}
