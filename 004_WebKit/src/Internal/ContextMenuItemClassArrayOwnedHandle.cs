/*
 * Builds a GLib-allocated native array from managed item class objects and frees that array
 * through GLib when the handle is released. Create allocates the element count times the
 * marshalled struct size, then copies each element's raw bytes from its own handle into the next
 * slot. The array therefore holds shallow bitwise copies and does not keep the source objects
 * alive.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
#nullable enable
namespace WebKit.Internal {
	public class ContextMenuItemClassArrayOwnedHandle : ContextMenuItemClassArrayHandle {
	    private ContextMenuItemClassArrayOwnedHandle(IntPtr ptr) : base (true)
	    {
	        SetHandle(ptr);
	    }
	    public static unsafe ContextMenuItemClassArrayOwnedHandle Create(WebKit.ContextMenuItemClass[] data)
	    {
	        int size = Marshal.SizeOf<ContextMenuItemClassData> ();
	        var ptr = (ContextMenuItemClassData*) GLib.Functions.MallocN((nuint) data.Length, (nuint) size);
	        var current = ptr;
	        for (int i = 0; i < data.Length; i++) {
	            var item = (ContextMenuItemClassData*) data[i].Handle.DangerousGetHandle ();
	            Buffer.MemoryCopy(item, current, size, size);
	            current++;
	        }
	        return new ContextMenuItemClassArrayOwnedHandle ((IntPtr) ptr);
	    }
	    protected override bool ReleaseHandle ()
	    {
	        GLib.Functions.Free(handle);
	        return true;
	    }
	}
}
