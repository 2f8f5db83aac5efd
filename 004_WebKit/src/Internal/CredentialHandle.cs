/*
 * Wraps a native WebKit credential in SafeHandles that compare by address and copy through the
 * GObject boxed-type functions, keyed by the credential GType. The owned subclass frees its
 * credential with g_boxed_free on release. FromUnowned turns a borrowed pointer into an owned
 * handle by copying it first. The unowned subclass never frees what it points to.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
#nullable enable
namespace WebKit.Internal {
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public abstract class CredentialHandle : System.Runtime.InteropServices.SafeHandle, System.IEquatable<CredentialHandle> {
		public sealed override bool IsInvalid {
			get { return this.handle == System.IntPtr.Zero; }
		}
	    protected CredentialHandle(bool ownsHandle) : base(System.IntPtr.Zero, ownsHandle)
	    {
	    }
	    public CredentialOwnedHandle OwnedCopy()
	    {
	        // g_boxed_copy produces a separate credential, which this owned handle frees with the
	        // boxed free function on release.
	        return new CredentialOwnedHandle(GObject.Internal.Functions.BoxedCopy (Credential.GetGType(), handle));
	    }
	    public CredentialUnownedHandle UnownedCopy()
	    {
	        return new CredentialUnownedHandle(GObject.Internal.Functions.BoxedCopy (Credential.GetGType(), handle));
	    }
	    public bool Equals(CredentialHandle? other)
	    {
	        if (other is null)
	            return false;
	        if (ReferenceEquals (this, other))
	            return true;
	        // Two handles are equal when they wrap the same address, regardless of ownership;
	        // GetHashCode hashes that address to stay consistent.
	        return handle.Equals (other.handle);
	    }
	    public override bool Equals(object? obj)
	    {
			return ReferenceEquals(this, obj) || obj is CredentialHandle handle && Equals(handle);
	    }
	    public override int GetHashCode()
	    {
	        return handle.GetHashCode ();
	    }
	}
	public class CredentialUnownedHandle : CredentialHandle {
			private static CredentialUnownedHandle? nullHandle;
			public static new CredentialUnownedHandle NullHandle {
				get {
					// Created lazily and then shared; it wraps the zero pointer, so IsInvalid
					// reports true.
					return nullHandle ?? (nullHandle = new CredentialUnownedHandle ());;
				}
			}
	    internal CredentialUnownedHandle() : base (false)
	    {
	    }
	    public CredentialUnownedHandle(IntPtr ptr) : base (false)
	    {
	        SetHandle(ptr);
	    }
	    protected override bool ReleaseHandle ()
	    {
	        throw new Exception("UnownedHandle must not be freed");
	    }
	}
	public class CredentialOwnedHandle : CredentialHandle {
	    internal CredentialOwnedHandle() : base (true)
	    {
	    }
	    public CredentialOwnedHandle(IntPtr ptr) : base (true)
	    {
	        SetHandle(ptr);
	    }
	    public static CredentialOwnedHandle FromUnowned(IntPtr ptr)
	    {
	        return new CredentialOwnedHandle(GObject.Internal.Functions.BoxedCopy(Credential.GetGType(), ptr));
	    }
	    internal void SetMemoryPressure()
	    {
	    }
	    protected override bool ReleaseHandle ()
	    {
	        // The credential GType tells g_boxed_free which free function to run.
	        GObject.Internal.Functions.BoxedFree (Credential.GetGType(), handle);
	        return true;
	    }
	}
}
