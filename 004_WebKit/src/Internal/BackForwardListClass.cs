/*
 * Stores copies of the back-forward list's class struct, BackForwardListClassData, in memory
 * obtained from GLib. The abstract base reads the struct for its parent class data and compares
 * wrappers by address. An unowned wrapper only views memory, and its Copy produces an owned
 * wrapper that GLib free releases. The array wrappers convert between a native run of structs and
 * managed BackForwardListClass objects, copying each element so neither side depends on the
 * other's memory.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Runtime.InteropServices;

namespace WebKit.Internal {
	
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class BackForwardListClass {
	}
	
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public abstract class BackForwardListClassHandle : SafeHandle
	{
		
		public override sealed bool IsInvalid => handle == IntPtr.Zero;
		
		protected BackForwardListClassHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle)
		{
		}
		
		public GObject.Internal.ObjectClassData GetParentClass () => IsClosed || IsInvalid
			? throw new InvalidOperationException ("Handle is closed or invalid")
			: Marshal.PtrToStructure<BackForwardListClassData> (handle).ParentClass;
		
		/// <summary>
		/// Two wrappers are equal when they hold the same address, whatever their ownership, since
		/// both derived kinds share this base.
		/// </summary>
		public bool Equals (BackForwardListClassHandle? other)
		{
			if (other is null)
				return false;
			
			if (ReferenceEquals (this, other))
				return true;
			
			return handle.Equals (other.handle);
		}
		
		public override bool Equals (object? obj)
			=> ReferenceEquals (this, obj) || obj is BackForwardListClassHandle handle && Equals (handle);
		
		public override int GetHashCode () => handle.GetHashCode ();
	}
	
	public class BackForwardListClassUnownedHandle : BackForwardListClassHandle
	{
		private static BackForwardListClassUnownedHandle? nullHandle;
		/// <summary>
		/// Created on first use and then reused. It holds a zero pointer, so it counts as invalid
		/// and is never released.
		/// </summary>
		public static BackForwardListClassUnownedHandle NullHandle => nullHandle ?? (nullHandle = new BackForwardListClassUnownedHandle ());

		internal BackForwardListClassUnownedHandle () : base (false)
		{
			
		}

		public BackForwardListClassUnownedHandle (IntPtr ptr) : base (false)
		{
		SetHandle (ptr);
		}
		
		/// <summary>
		/// Duplicates Marshal.SizeOf bytes from this view with g_memdup2; the new block belongs to
		/// the returned owned handle.
		/// </summary>
		public BackForwardListClassOwnedHandle Copy() {
			var size = System.Runtime.InteropServices.Marshal.SizeOf<BackForwardListClassData> ();
			return new BackForwardListClassOwnedHandle (
				GLib.Functions.Memdup2(
					handle,
					(UIntPtr) size
				)
			);
		}

		protected override bool ReleaseHandle () => throw new Exception("UnownedHandle must not be freed");
	}
	
	public class BackForwardListClassOwnedHandle : BackForwardListClassHandle
	{
		internal BackForwardListClassOwnedHandle () : base (true)
		{
		}

		public BackForwardListClassOwnedHandle (IntPtr ptr) : base (true)
		{
		SetHandle (ptr);
		}
		
		public static BackForwardListClassOwnedHandle Create ()
		{
			var size = Marshal.SizeOf<BackForwardListClassData> ();
			var ptr = GLib.Functions.Malloc ((UIntPtr) size);
			Marshal.StructureToPtr (new BackForwardListClassData (), ptr, false);
			return new BackForwardListClassOwnedHandle (ptr);
		}
		
		/// <summary>
		/// ptr must address writable memory for a whole struct; its previous contents are
		/// overwritten without being freed.
		/// </summary>
		public void CopyTo (IntPtr ptr)
			=> Marshal.StructureToPtr (
				Marshal.PtrToStructure<BackForwardListClassData> (this.handle),
				ptr,
				false
			);
		
		public BackForwardListClassUnownedHandle UnownedCopy()
		{
			var size = System.Runtime.InteropServices.Marshal.SizeOf<BackForwardListClassData> ();
			return new BackForwardListClassUnownedHandle (
				GLib.Functions.Memdup2(
					handle,
					(UIntPtr) size
				)
			);
		}
		
		/// <summary>
		/// The runtime calls this once, when the owned handle is disposed or finalized with a
		/// non-zero pointer; returning true reports success.
		/// </summary>
		protected override bool ReleaseHandle ()
		{
			GLib.Functions.Free (handle);
			return true;
		}
	}
	
	public abstract class BackForwardListClassArrayHandle : SafeHandle
		{
		
		public override sealed bool IsInvalid => handle == IntPtr.Zero;
		
		protected BackForwardListClassArrayHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle)
		{
		}
	}
	
	public class BackForwardListClassArrayUnownedHandle : BackForwardListClassArrayHandle
	{
		private static BackForwardListClassArrayUnownedHandle? nullHandle;
		public static BackForwardListClassArrayUnownedHandle NullHandle => nullHandle ?? (nullHandle = new BackForwardListClassArrayUnownedHandle ());
		
		private int length;

		internal BackForwardListClassArrayUnownedHandle () : base (false)
		{
		}

		public BackForwardListClassArrayUnownedHandle (IntPtr ptr, int length) : base (false)
		{
			this.length = length;
			SetHandle (ptr);
			
		}
		/// <summary>
		/// Wraps ToNullableArray and turns the zero-pointer case into an InvalidOperationException
		/// instead of null.
		/// </summary>
		public WebKit.BackForwardListClass[] ToArray(int length)
			=> ToNullableArray(length) ?? throw new InvalidOperationException("Handle is invalid");
		
		public WebKit.BackForwardListClass[]? ToNullableArray(int length)
		{
			if (IsInvalid)
				return null;
			WebKit.BackForwardListClass[] ret = new WebKit.BackForwardListClass[length];
			var currentPos = handle;
			// For length 3, the loop copies three structs starting at handle, handle + size and
			// handle + 2 × size.
			for (var i = 0; i < length; i++)
			{
				BackForwardListClassOwnedHandle cell = new BackForwardListClassUnownedHandle(currentPos).Copy();
				ret[i] = new WebKit.BackForwardListClass(cell);
				currentPos += Marshal.SizeOf<BackForwardListClassData> ();
			}
			return ret;
		}

		protected override bool ReleaseHandle () => throw new Exception("UnownedHandle must not be freed");
	}
	
	public class BackForwardListClassArrayOwnedHandle : BackForwardListClassArrayHandle
	{
		
		private unsafe BackForwardListClassArrayOwnedHandle (IntPtr ptr) : base (true)
		{
			SetHandle (ptr);
		}
		
		/// <summary>
		/// Packs the wrappers' structs into one GLib block of data.Length × size bytes. An empty
		/// input gives GLib a zero count, which yields a null pointer and an invalid handle.
		/// </summary>
		public static unsafe BackForwardListClassArrayOwnedHandle Create (WebKit.BackForwardListClass[] data)
		{
			var size = Marshal.SizeOf<BackForwardListClassData> ();
			var array = (BackForwardListClassData*) GLib.Functions.MallocN ((UIntPtr)data.Length, (UIntPtr)size);
			var itemPtr = array;
			for (var i = 0; i < data.Length; i++)
			{
				// Only the wrapper's native struct bytes are copied, so the packed block does not
				// keep the wrapper alive.
				var item = (BackForwardListClassData*) data[i].Handle.DangerousGetHandle ();
				System.Buffer.MemoryCopy(item, itemPtr, size, size);
				itemPtr ++;
			}
			return new BackForwardListClassArrayOwnedHandle ((nint)array);
		}
		
		protected override bool ReleaseHandle ()
		{
			GLib.Functions.Free (handle);
			return true;
		}
	}
}
