/*
 * Base SafeHandle for a native device info permission request class structure; it treats a zero
 * pointer as invalid and compares handles by address. GetParentClass refuses closed or invalid
 * handles. It then copies the whole structure out of native memory and returns its ObjectClassData
 * parent, so edits to the result do not reach native memory.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
#nullable enable
namespace WebKit.Internal {
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public abstract class DeviceInfoPermissionRequestClassHandle : System.Runtime.InteropServices.SafeHandle {
		public sealed override bool IsInvalid {
			get { return this.handle == System.IntPtr.Zero; }
		}
	    protected DeviceInfoPermissionRequestClassHandle(bool ownsHandle) : base(System.IntPtr.Zero, ownsHandle)
	    {
	    }
	    public GObject.Internal.ObjectClassData GetParentClass()
	    {
			if (IsClosed || IsInvalid)
	            throw new InvalidOperationException("Handle is closed or invalid");
	       	var ret = Marshal.PtrToStructure<DeviceInfoPermissionRequestClassData> (handle);
	        return ret.ParentClass;
	    }
	    public bool Equals(DeviceInfoPermissionRequestClassHandle? other)
	    {
	        if (other is null)
	            return false;
	        if (ReferenceEquals (this, other))
	            return true;
	        // Handles that compare equal here also hash alike, because both use the raw pointer.
	        return handle.Equals (other.handle);
	    }
	    public override bool Equals(object? obj)
	    {
			return ReferenceEquals(this, obj) || obj is DeviceInfoPermissionRequestClassHandle handle && Equals(handle);
	    }
	    public override int GetHashCode()
	    {
	        return handle.GetHashCode ();
	    }
	}
}
