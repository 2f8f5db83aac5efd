/*
 * Packs managed cookie manager class objects into one GLib-allocated native array and frees that
 * array through GLib on release. Create reserves the element count times the marshalled struct
 * size, then copies each element's raw bytes from its own handle into successive slots. These are
 * shallow copies, and the source objects are not kept alive by the array.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
#nullable enable
namespace WebKit.Internal {
	public class CookieManagerClassArrayOwnedHandle : CookieManagerClassArrayHandle {
	    private CookieManagerClassArrayOwnedHandle(IntPtr ptr) : base (true)
	    {
	        SetHandle(ptr);
	    }
	    public static unsafe CookieManagerClassArrayOwnedHandle Create(WebKit.CookieManagerClass[] data)
	    {
	        int size = Marshal.SizeOf<CookieManagerClassData> ();
	        var ptr = (CookieManagerClassData*) GLib.Functions.MallocN((nuint) data.Length, (nuint) size);
	        var current = ptr;
	        for (int i = 0; i < data.Length; i++) {
	            var item = (CookieManagerClassData*) data[i].Handle.DangerousGetHandle ();
	            Buffer.MemoryCopy(item, current, size, size);
	            current++;
	        }
	        return new CookieManagerClassArrayOwnedHandle ((IntPtr) ptr);
	    }
	    protected override bool ReleaseHandle ()
	    {
	        GLib.Functions.Free(handle);
	        return true;
	    }
	}
}
