/*
 * Reads a native array of item class structures that this handle does not own and returns managed
 * objects. ToNullableArray walks the elements from the start pointer, one marshalled struct size
 * apart, and duplicates each one into owned memory before wrapping it. It returns null for a zero
 * pointer, while ToArray throws instead. The handle is created with ownsHandle false, so
 * SafeHandle never calls ReleaseHandle, and the exception there is not reached on dispose.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
#nullable enable
namespace WebKit.Internal {
	public class ContextMenuItemClassArrayUnownedHandle : ContextMenuItemClassArrayHandle {
			private static ContextMenuItemClassArrayUnownedHandle? nullHandle;
			public static new ContextMenuItemClassArrayUnownedHandle NullHandle {
				get {
					return nullHandle ?? (nullHandle = new ContextMenuItemClassArrayUnownedHandle ());;
				}
			}
			int length;
	    internal ContextMenuItemClassArrayUnownedHandle() : base (false)
	    {
	    }
	    public ContextMenuItemClassArrayUnownedHandle(IntPtr ptr, int length) : base (false)
	    {
	        this.length = length;
	        SetHandle(ptr);
	    }

	    public WebKit.ContextMenuItemClass[] ToArray(int length)
	    {
			return ToNullableArray (length) ?? throw new System.InvalidOperationException ("Handle is invalid");
	    }

	    public WebKit.ContextMenuItemClass[]? ToNullableArray(int length)
	    {
	        if (IsInvalid)
	        {
	            return null;
	        }
	        // The size of the result comes from the length argument. For example, with length 3
	        // and a 40-byte struct, elements are read at offsets 0, 40 and 80; a length of 0 gives
	        // an empty array without reading any memory.
	        WebKit.ContextMenuItemClass[] data = new WebKit.ContextMenuItemClass[length];
	        IntPtr ptr = handle;
	        for (int i = 0; i < length; i++)
	        {
	        	var copy = new ContextMenuItemClassUnownedHandle (ptr).Copy ();
	            data[i] = new WebKit.ContextMenuItemClass(copy);
	            ptr = IntPtr.Add(ptr, Marshal.SizeOf<ContextMenuItemClassData> ());
	        }
	        return data;
	    }
	    protected override bool ReleaseHandle ()
	    {
	        throw new Exception("UnownedHandle must not be freed");
	    }
	}
}
