/*
 * Wraps a native array of consecutive WebViewBaseClassData structs in SafeHandles. The unowned
 * handle borrows a pointer and builds managed WebViewBaseClass objects, each around the owned
 * handle that Copy returns for one element. The owned handle works the other way: Create packs the
 * raw bytes of managed objects into one GLib block, and ReleaseHandle frees that block.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal {
	public abstract class WebViewBaseClassArrayHandle : SafeHandle {
		public sealed override bool IsInvalid { 
			get {
				return handle == IntPtr.Zero;
			}
		}
		
		protected WebViewBaseClassArrayHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle)
		{
		}
	}
	public class WebViewBaseClassArrayUnownedHandle : WebViewBaseClassArrayHandle {
		static WebViewBaseClassArrayUnownedHandle nullHandle = null;
		public static WebViewBaseClassArrayUnownedHandle NullHandle {
			get {
				return nullHandle ?? (nullHandle = new WebViewBaseClassArrayUnownedHandle ());
			}
		}
		int length;
		internal WebViewBaseClassArrayUnownedHandle () : base (false)
		{
		}
		
		public WebViewBaseClassArrayUnownedHandle (IntPtr ptr, int length) : base (false)
		{
			this.length = length;
			SetHandle (ptr);
		}
		public WebKit.WebViewBaseClass[] ToArray (int length)
		{
			return ToNullableArray (length) ?? throw new System.InvalidOperationException ("Handle is invalid");
		}
		public WebKit.WebViewBaseClass[] ToNullableArray (int length)
		{
			// A zero pointer gives null here, and ToArray turns that null into
			// InvalidOperationException.
			if (IsInvalid)
				return null;
			var ret = new WebKit.WebViewBaseClass [length];
			var ptr = handle;
			for (int i = 0; i < length; i++) {
				WebViewBaseClassOwnedHandle val = new WebViewBaseClassUnownedHandle (ptr).Copy ();
				ret [i] = new WebKit.WebViewBaseClass (val);
				// The pointer moves forward by the marshalled struct size. With a 24-byte struct
				// and length 3, elements are read at handle, handle+24 and handle+48. The length
				// argument must not exceed the native element count.
				ptr += Marshal.SizeOf<WebViewBaseClassData>();
			}
			return ret;
		}
		protected override bool ReleaseHandle ()
		{
			throw new System.Exception ("UnownedHandle must not be freed");
		}
	}
	public class WebViewBaseClassArrayOwnedHandle : WebViewBaseClassArrayHandle {
		WebViewBaseClassArrayOwnedHandle (IntPtr ptr) : base (true)
		{
			SetHandle (ptr);
		}
		
		public unsafe static WebViewBaseClassArrayOwnedHandle Create (WebKit.WebViewBaseClass[] data)
		{
			var structSize = Marshal.SizeOf<WebViewBaseClassData>();
			// The block holds data.Length structs back to back. Each element's bytes are copied
			// straight from its handle's memory, so every data[i] must wrap a live, non-zero
			// handle.
			WebViewBaseClassData* ptr = (WebViewBaseClassData*)GLib.Functions.MallocN ((nuint)data.Length, (nuint)structSize);
			WebViewBaseClassData* current = ptr;
			for (int i = 0; i < data.Length; i++) {
				WebViewBaseClassData* item = (WebViewBaseClassData*)data [i].Handle.DangerousGetHandle ();
				System.Buffer.MemoryCopy (item, current, structSize, structSize);
				current++;
			}
			return new WebViewBaseClassArrayOwnedHandle ((IntPtr)ptr);
		}
		protected override bool ReleaseHandle ()
		{
			GLib.Functions.Free (handle);
			return true;
		}
	}
}
