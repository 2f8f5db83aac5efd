/*
 * Wraps a single native cookie manager class structure in SafeHandles that compare by address. The
 * abstract base extracts the parent object class and defines equality. The unowned subclass never
 * frees its pointer but can duplicate the memory into an owned handle. The owned subclass
 * allocates, copies and frees through GLib.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
#nullable enable
namespace WebKit.Internal {
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public abstract class CookieManagerClassHandle : System.Runtime.InteropServices.SafeHandle {
		public sealed override bool IsInvalid {
			get { return this.handle == System.IntPtr.Zero; }
		}
	    protected CookieManagerClassHandle(bool ownsHandle) : base(System.IntPtr.Zero, ownsHandle)
	    {
	    }
	    public GObject.Internal.ObjectClassData GetParentClass()
	    {
			if (IsClosed || IsInvalid)
	            throw new InvalidOperationException("Handle is closed or invalid");
	       	// The whole structure is copied out of native memory, so the returned ObjectClassData
	       	// is a detached value and edits to it stay managed.
	       	var ret = Marshal.PtrToStructure<CookieManagerClassData> (handle);
	        return ret.ParentClass;
	    }
	    public bool Equals(CookieManagerClassHandle? other)
	    {
	        if (other is null)
	            return false;
	        if (ReferenceEquals (this, other))
	            return true;
	        // Raw addresses decide equality, whatever the ownership, and GetHashCode hashes the
	        // same address so the two stay consistent.
	        return handle.Equals (other.handle);
	    }
	    public override bool Equals(object? obj)
	    {
			return ReferenceEquals(this, obj) || obj is CookieManagerClassHandle handle && Equals(handle);
	    }
	    public override int GetHashCode()
	    {
	        return handle.GetHashCode ();
	    }
	}
	public class CookieManagerClassUnownedHandle : CookieManagerClassHandle {
			private static CookieManagerClassUnownedHandle? nullHandle;
			public static new CookieManagerClassUnownedHandle NullHandle {
				get {
					return nullHandle ?? (nullHandle = new CookieManagerClassUnownedHandle ());;
				}
			}
	    internal CookieManagerClassUnownedHandle() : base (false)
	    {
	    }
	    public CookieManagerClassUnownedHandle(IntPtr ptr) : base (false)
	    {
	        SetHandle(ptr);
	    }
	    public CookieManagerClassOwnedHandle Copy()
	    {
	        int size = Marshal.SizeOf<CookieManagerClassData> ();
	        // g_memdup2 makes a byte copy in new GLib memory, and the owned handle returned here
	        // frees that copy on release.
	        return new CookieManagerClassOwnedHandle (GLib.Functions.Memdup2(handle, (nuint) size));
	    }
	    protected override bool ReleaseHandle ()
	    {
	        throw new Exception("UnownedHandle must not be freed");
	    }
	}
	public class CookieManagerClassOwnedHandle : CookieManagerClassHandle {
	    internal CookieManagerClassOwnedHandle() : base (true)
	    {
	    }
	    public CookieManagerClassOwnedHandle(IntPtr ptr) : base (true)
	    {
	        SetHandle(ptr);
	    }
	    public static CookieManagerClassOwnedHandle Create()
	    {
	    	var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf<CookieManagerClassData> ());
	        // Fills the fresh block with a default structure, so every field starts zeroed; false
	        // skips freeing anything at the target.
	        Marshal.StructureToPtr(new CookieManagerClassData (), ptr, false);
	        return new CookieManagerClassOwnedHandle (ptr);
	    }
	    public void CopyTo(IntPtr ptr)
	    {
	        // Copies through a managed structure, so ptr must already address room for one
	        // structure.
	        Marshal.StructureToPtr(Marshal.PtrToStructure<CookieManagerClassData> (handle), ptr, false);
	    }
	    public CookieManagerClassUnownedHandle UnownedCopy()
	    {
	        int size = Marshal.SizeOf<CookieManagerClassData> ();
	        return new CookieManagerClassUnownedHandle (GLib.Functions.Memdup2(handle, (nuint) size));
	    }
	    protected override bool ReleaseHandle ()
	    {
	        GLib.Functions.Free(handle);
	        return true;
	    }
	}
}
