/*
 * Turns a native array of cookie manager class structures, which this handle never frees, into
 * managed objects. ToNullableArray steps from the start pointer one marshalled struct size at a
 * time, duplicates each element into owned memory, and wraps each copy. A zero pointer yields
 * null, while ToArray throws for it. Because ownsHandle is false, SafeHandle does not call
 * ReleaseHandle on dispose.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
#nullable enable
namespace WebKit.Internal {
	public class CookieManagerClassArrayUnownedHandle : CookieManagerClassArrayHandle {
			private static CookieManagerClassArrayUnownedHandle? nullHandle;
			public static new CookieManagerClassArrayUnownedHandle NullHandle {
				get {
					return nullHandle ?? (nullHandle = new CookieManagerClassArrayUnownedHandle ());;
				}
			}
			int length;
	    internal CookieManagerClassArrayUnownedHandle() : base (false)
	    {
	    }
	    public CookieManagerClassArrayUnownedHandle(IntPtr ptr, int length) : base (false)
	    {
	        this.length = length;
	        SetHandle(ptr);
	    }

	    public WebKit.CookieManagerClass[] ToArray(int length)
	    {
			return ToNullableArray (length) ?? throw new System.InvalidOperationException ("Handle is invalid");
	    }

	    public WebKit.CookieManagerClass[]? ToNullableArray(int length)
	    {
	        if (IsInvalid)
	        {
	            return null;
	        }
	        // The count comes from the argument. For example, length 2 with a 24-byte struct reads
	        // offsets 0 and 24, and length 0 reads nothing.
	        WebKit.CookieManagerClass[] data = new WebKit.CookieManagerClass[length];
	        IntPtr ptr = handle;
	        for (int i = 0; i < length; i++)
	        {
	        	var copy = new CookieManagerClassUnownedHandle (ptr).Copy ();
	            data[i] = new WebKit.CookieManagerClass(copy);
	            ptr = IntPtr.Add(ptr, Marshal.SizeOf<CookieManagerClassData> ());
	        }
	        return data;
	    }
	    protected override bool ReleaseHandle ()
	    {
	        throw new Exception("UnownedHandle must not be freed");
	    }
	}
}
