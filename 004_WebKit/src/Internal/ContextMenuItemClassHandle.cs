/*
 * Wraps a single native context menu item class structure in SafeHandles that compare by address.
 * The abstract base reads the parent class out of the structure and defines equality. The unowned
 * subclass points at memory it never frees and can duplicate that memory into an owned handle. The
 * owned subclass allocates, copies and frees its memory through GLib.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
#nullable enable
namespace WebKit.Internal {
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public abstract class ContextMenuItemClassHandle : System.Runtime.InteropServices.SafeHandle {
		public sealed override bool IsInvalid {
			get { return this.handle == System.IntPtr.Zero; }
		}
	    protected ContextMenuItemClassHandle(bool ownsHandle) : base(System.IntPtr.Zero, ownsHandle)
	    {
	    }
	    public GObject.Internal.InitiallyUnownedClassData GetParentClass()
	    {
			if (IsClosed || IsInvalid)
	            throw new InvalidOperationException("Handle is closed or invalid");
	       	// PtrToStructure copies the whole structure, so the returned parent class is a
	       	// snapshot, and changing it does not write back to native memory.
	       	var ret = Marshal.PtrToStructure<ContextMenuItemClassData> (handle);
	        return ret.ParentClass;
	    }
	    public bool Equals(ContextMenuItemClassHandle? other)
	    {
	        if (other is null)
	            return false;
	        if (ReferenceEquals (this, other))
	            return true;
	        // Equality compares raw addresses only, so an owned handle and an unowned handle over
	        // the same pointer are equal, and GetHashCode agrees with this.
	        return handle.Equals (other.handle);
	    }
	    public override bool Equals(object? obj)
	    {
			return ReferenceEquals(this, obj) || obj is ContextMenuItemClassHandle handle && Equals(handle);
	    }
	    public override int GetHashCode()
	    {
	        return handle.GetHashCode ();
	    }
	}
	public class ContextMenuItemClassUnownedHandle : ContextMenuItemClassHandle {
			private static ContextMenuItemClassUnownedHandle? nullHandle;
			public static new ContextMenuItemClassUnownedHandle NullHandle {
				get {
					return nullHandle ?? (nullHandle = new ContextMenuItemClassUnownedHandle ());;
				}
			}
	    internal ContextMenuItemClassUnownedHandle() : base (false)
	    {
	    }
	    public ContextMenuItemClassUnownedHandle(IntPtr ptr) : base (false)
	    {
	        SetHandle(ptr);
	    }
	    public ContextMenuItemClassOwnedHandle Copy()
	    {
	        int size = Marshal.SizeOf<ContextMenuItemClassData> ();
	        // g_memdup2 copies the structure's bytes into new GLib memory, which the returned
	        // owned handle frees on release.
	        return new ContextMenuItemClassOwnedHandle (GLib.Functions.Memdup2(handle, (nuint) size));
	    }
	    protected override bool ReleaseHandle ()
	    {
	        throw new Exception("UnownedHandle must not be freed");
	    }
	}
	public class ContextMenuItemClassOwnedHandle : ContextMenuItemClassHandle {
	    internal ContextMenuItemClassOwnedHandle() : base (true)
	    {
	    }
	    public ContextMenuItemClassOwnedHandle(IntPtr ptr) : base (true)
	    {
	        SetHandle(ptr);
	    }
	    public static ContextMenuItemClassOwnedHandle Create()
	    {
	    	var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf<ContextMenuItemClassData> ());
	        // Writes a default-initialised structure so the new block starts with zeroed fields;
	        // passing false means nothing at the target is freed first.
	        Marshal.StructureToPtr(new ContextMenuItemClassData (), ptr, false);
	        return new ContextMenuItemClassOwnedHandle (ptr);
	    }
	    public void CopyTo(IntPtr ptr)
	    {
	        // Round-trips through a managed copy of the structure, so the destination must already
	        // point to room for one structure.
	        Marshal.StructureToPtr(Marshal.PtrToStructure<ContextMenuItemClassData> (handle), ptr, false);
	    }
	    public ContextMenuItemClassUnownedHandle UnownedCopy()
	    {
	        int size = Marshal.SizeOf<ContextMenuItemClassData> ();
	        return new ContextMenuItemClassUnownedHandle (GLib.Functions.Memdup2(handle, (nuint) size));
	    }
	    protected override bool ReleaseHandle ()
	    {
	        GLib.Functions.Free(handle);
	        return true;
	    }
	}
}
