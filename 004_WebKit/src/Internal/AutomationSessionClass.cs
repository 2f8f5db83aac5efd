/*
 * Keeps copies of the automation session's class struct, AutomationSessionClassData, in GLib
 * memory. Unowned handles only view memory owned elsewhere; Copy and the array reader turn such
 * views into owned GLib blocks, which are released with GLib free. The owned array handle packs
 * the native blocks of several managed wrappers into one contiguous allocation, element by
 * element. Copies are bytewise and shallow, sized by Marshal.SizeOf of the struct.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Runtime.InteropServices;

namespace WebKit.Internal {
	
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class AutomationSessionClass {
	}
	
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public abstract class AutomationSessionClassHandle : SafeHandle
	{
		
		/// <summary>
		/// Zero is the only invalid value, and it is also what NullHandle and the parameterless
		/// constructors hold.
		/// </summary>
		public override sealed bool IsInvalid => handle == IntPtr.Zero;
		
		protected AutomationSessionClassHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle)
		{
		}
		
		/// <summary>
		/// Throws on a closed or zero handle; otherwise marshals the full struct and hands back
		/// only its ParentClass.
		/// </summary>
		public GObject.Internal.ObjectClassData GetParentClass () => IsClosed || IsInvalid
			? throw new InvalidOperationException ("Handle is closed or invalid")
			: Marshal.PtrToStructure<AutomationSessionClassData> (handle).ParentClass;
		
		public bool Equals (AutomationSessionClassHandle? other)
		{
			if (other is null)
				return false;
			
			if (ReferenceEquals (this, other))
				return true;
			
			return handle.Equals (other.handle);
		}
		
		public override bool Equals (object? obj)
			=> ReferenceEquals (this, obj) || obj is AutomationSessionClassHandle handle && Equals (handle);
		
		public override int GetHashCode () => handle.GetHashCode ();
	}
	
	public class AutomationSessionClassUnownedHandle : AutomationSessionClassHandle
	{
		private static AutomationSessionClassUnownedHandle? nullHandle;
		public static AutomationSessionClassUnownedHandle NullHandle => nullHandle ?? (nullHandle = new AutomationSessionClassUnownedHandle ());

		internal AutomationSessionClassUnownedHandle () : base (false)
		{
			
		}

		public AutomationSessionClassUnownedHandle (IntPtr ptr) : base (false)
		{
		SetHandle (ptr);
		}
		
		public AutomationSessionClassOwnedHandle Copy() {
			var size = System.Runtime.InteropServices.Marshal.SizeOf<AutomationSessionClassData> ();
			return new AutomationSessionClassOwnedHandle (
				GLib.Functions.Memdup2(
					handle,
					(UIntPtr) size
				)
			);
		}

		/// <summary>
		/// The handle is built with ownsHandle false, so the runtime never calls this; the throw
		/// marks that a viewed pointer is never freed from managed code.
		/// </summary>
		protected override bool ReleaseHandle () => throw new Exception("UnownedHandle must not be freed");
	}
	
	public class AutomationSessionClassOwnedHandle : AutomationSessionClassHandle
	{
		internal AutomationSessionClassOwnedHandle () : base (true)
		{
		}

		public AutomationSessionClassOwnedHandle (IntPtr ptr) : base (true)
		{
		SetHandle (ptr);
		}
		
		/// <summary>
		/// Allocates one struct with GLib malloc and writes a default-initialised struct into it.
		/// The false argument skips freeing contents of a block that held none.
		/// </summary>
		public static AutomationSessionClassOwnedHandle Create ()
		{
			var size = Marshal.SizeOf<AutomationSessionClassData> ();
			var ptr = GLib.Functions.Malloc ((UIntPtr) size);
			Marshal.StructureToPtr (new AutomationSessionClassData (), ptr, false);
			return new AutomationSessionClassOwnedHandle (ptr);
		}
		
		public void CopyTo (IntPtr ptr)
			=> Marshal.StructureToPtr (
				Marshal.PtrToStructure<AutomationSessionClassData> (this.handle),
				ptr,
				false
			);
		
		public AutomationSessionClassUnownedHandle UnownedCopy()
		{
			var size = System.Runtime.InteropServices.Marshal.SizeOf<AutomationSessionClassData> ();
			return new AutomationSessionClassUnownedHandle (
				GLib.Functions.Memdup2(
					handle,
					(UIntPtr) size
				)
			);
		}
		
		protected override bool ReleaseHandle ()
		{
			// GLib free matches the GLib allocations made by Create and Copy.
			GLib.Functions.Free (handle);
			return true;
		}
	}
	
	public abstract class AutomationSessionClassArrayHandle : SafeHandle
		{
		
		public override sealed bool IsInvalid => handle == IntPtr.Zero;
		
		protected AutomationSessionClassArrayHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle)
		{
		}
	}
	
	public class AutomationSessionClassArrayUnownedHandle : AutomationSessionClassArrayHandle
	{
		private static AutomationSessionClassArrayUnownedHandle? nullHandle;
		public static AutomationSessionClassArrayUnownedHandle NullHandle => nullHandle ?? (nullHandle = new AutomationSessionClassArrayUnownedHandle ());
		
		private int length;

		internal AutomationSessionClassArrayUnownedHandle () : base (false)
		{
		}

		public AutomationSessionClassArrayUnownedHandle (IntPtr ptr, int length) : base (false)
		{
			this.length = length;
			SetHandle (ptr);
			
		}
		public WebKit.AutomationSessionClass[] ToArray(int length)
			=> ToNullableArray(length) ?? throw new InvalidOperationException("Handle is invalid");
		
		/// <summary>
		/// Returns null only for a zero pointer. The caller's length sets the element count, and a
		/// length of zero gives an empty array.
		/// </summary>
		public WebKit.AutomationSessionClass[]? ToNullableArray(int length)
		{
			if (IsInvalid)
				return null;
			WebKit.AutomationSessionClass[] ret = new WebKit.AutomationSessionClass[length];
			var currentPos = handle;
			for (var i = 0; i < length; i++)
			{
				AutomationSessionClassOwnedHandle cell = new AutomationSessionClassUnownedHandle(currentPos).Copy();
				ret[i] = new WebKit.AutomationSessionClass(cell);
				// Because the position advances by the struct size each time, element i is read at
				// handle + i × size; with a 24-byte struct, element 3 starts 72 bytes in.
				currentPos += Marshal.SizeOf<AutomationSessionClassData> ();
			}
			return ret;
		}

		protected override bool ReleaseHandle () => throw new Exception("UnownedHandle must not be freed");
	}
	
	public class AutomationSessionClassArrayOwnedHandle : AutomationSessionClassArrayHandle
	{
		
		private unsafe AutomationSessionClassArrayOwnedHandle (IntPtr ptr) : base (true)
		{
			SetHandle (ptr);
		}
		
		/// <summary>
		/// One MallocN block of data.Length × size bytes receives a byte copy of each wrapper's
		/// native struct, in order. Typed pointer arithmetic moves itemPtr one whole struct per
		/// step.
		/// </summary>
		public static unsafe AutomationSessionClassArrayOwnedHandle Create (WebKit.AutomationSessionClass[] data)
		{
			var size = Marshal.SizeOf<AutomationSessionClassData> ();
			var array = (AutomationSessionClassData*) GLib.Functions.MallocN ((UIntPtr)data.Length, (UIntPtr)size);
			var itemPtr = array;
			for (var i = 0; i < data.Length; i++)
			{
				// The raw pointer is read without adding a reference, so the wrapper must not be
				// released during the copy.
				var item = (AutomationSessionClassData*) data[i].Handle.DangerousGetHandle ();
				System.Buffer.MemoryCopy(item, itemPtr, size, size);
				itemPtr ++;
			}
			return new AutomationSessionClassArrayOwnedHandle ((nint)array);
		}
		
		/// <summary>
		/// Frees the packed block only; the wrappers it was built from keep their own memory.
		/// </summary>
		protected override bool ReleaseHandle ()
		{
			GLib.Functions.Free (handle);
			return true;
		}
	}
}
