/*
 * Moves arrays of context menu class structures between native memory and managed objects. The
 * unowned handle wraps a native block that it never frees, and it builds managed objects by
 * duplicating each element into memory of its own. The owned handle works the other way: it
 * allocates one GLib block, copies each element's bytes into consecutive slots, and frees the
 * block through GLib when released. Elements sit back to back, one marshalled ContextMenuClassData
 * size apart.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
#nullable enable
namespace WebKit.Internal {
	public class ContextMenuClassArrayUnownedHandle : ContextMenuClassArrayHandle {
			private static ContextMenuClassArrayUnownedHandle? nullHandle;
			public static new ContextMenuClassArrayUnownedHandle NullHandle {
				get {
					// Created lazily on first read and then reused, so every caller gets the same
					// handle, which wraps no pointer.
					return nullHandle ?? (nullHandle = new ContextMenuClassArrayUnownedHandle ());;
				}
			}
			int length;
	    internal ContextMenuClassArrayUnownedHandle() : base (false)
	    {
	    }
	    public ContextMenuClassArrayUnownedHandle(IntPtr ptr, int length) : base (false)
	    {
	        this.length = length;
	        SetHandle(ptr);
	    }

	    public WebKit.ContextMenuClass[] ToArray(int length)
	    {
			// Walks the elements in the same way as ToNullableArray, but turns an invalid handle
			// into an InvalidOperationException instead of null.
			return ToNullableArray (length) ?? throw new System.InvalidOperationException ("Handle is invalid");
	    }

	    public WebKit.ContextMenuClass[]? ToNullableArray(int length)
	    {
	        if (IsInvalid)
	        {
	            return null;
	        }
	        WebKit.ContextMenuClass[] data = new WebKit.ContextMenuClass[length];
	        IntPtr ptr = handle;
	        for (int i = 0; i < length; i++)
	        {
	        	// Each element is duplicated into freshly allocated memory before it is wrapped,
	        	// so the returned objects do not depend on the source array staying alive.
	        	var copy = new ContextMenuClassUnownedHandle (ptr).Copy ();
	            data[i] = new WebKit.ContextMenuClass(copy);
	            ptr = IntPtr.Add(ptr, Marshal.SizeOf<ContextMenuClassData> ());
	        }
	        return data;
	    }
	    protected override bool ReleaseHandle ()
	    {
	        throw new Exception("UnownedHandle must not be freed");
	    }
	}
	public class ContextMenuClassArrayOwnedHandle : ContextMenuClassArrayHandle {
	    private ContextMenuClassArrayOwnedHandle(IntPtr ptr) : base (true)
	    {
	        SetHandle(ptr);
	    }
	    public static unsafe ContextMenuClassArrayOwnedHandle Create(WebKit.ContextMenuClass[] data)
	    {
	        int size = Marshal.SizeOf<ContextMenuClassData> ();
	        var ptr = (ContextMenuClassData*) GLib.Functions.MallocN((nuint) data.Length, (nuint) size);
	        var current = ptr;
	        for (int i = 0; i < data.Length; i++) {
	            var item = (ContextMenuClassData*) data[i].Handle.DangerousGetHandle ();
	            Buffer.MemoryCopy(item, current, size, size);
	            current++;
	        }
	        return new ContextMenuClassArrayOwnedHandle ((IntPtr) ptr);
	    }
	    protected override bool ReleaseHandle ()
	    {
	        GLib.Functions.Free(handle);
	        return true;
	    }
	}
}
