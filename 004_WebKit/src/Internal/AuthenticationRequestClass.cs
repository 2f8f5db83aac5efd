/*
 * Holds copies of the authentication request's class struct, AuthenticationRequestClassData, in
 * GLib-allocated memory. The base handle reads the struct to return its parent GObject class data.
 * The unowned handle views memory owned elsewhere and can duplicate it into an owned handle, which
 * releases it with GLib free. The array handles move contiguous runs of such structs: the unowned
 * one reads a native run into separate owned copies, and the owned one packs managed wrappers into
 * one new block. Every copy is a shallow byte copy of Marshal.SizeOf bytes, so pointers inside a
 * struct are shared, not duplicated.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Runtime.InteropServices;

namespace WebKit.Internal {
	
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class AuthenticationRequestClass {
	}
	
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public abstract class AuthenticationRequestClassHandle : SafeHandle
	{
		
		public override sealed bool IsInvalid => handle == IntPtr.Zero;
		
		protected AuthenticationRequestClassHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle)
		{
		}
		
		/// <summary>
		/// Reads the whole struct into a managed value and returns its ParentClass field. It throws
		/// instead of reading through a closed or zero pointer.
		/// </summary>
		public GObject.Internal.ObjectClassData GetParentClass () => IsClosed || IsInvalid
			? throw new InvalidOperationException ("Handle is closed or invalid")
			: Marshal.PtrToStructure<AuthenticationRequestClassData> (handle).ParentClass;
		
		public bool Equals (AuthenticationRequestClassHandle? other)
		{
			if (other is null)
				return false;
			
			if (ReferenceEquals (this, other))
				return true;
			
			return handle.Equals (other.handle);
		}
		
		public override bool Equals (object? obj)
			=> ReferenceEquals (this, obj) || obj is AuthenticationRequestClassHandle handle && Equals (handle);
		
		public override int GetHashCode () => handle.GetHashCode ();
	}
	
	public class AuthenticationRequestClassUnownedHandle : AuthenticationRequestClassHandle
	{
		private static AuthenticationRequestClassUnownedHandle? nullHandle;
		public static AuthenticationRequestClassUnownedHandle NullHandle => nullHandle ?? (nullHandle = new AuthenticationRequestClassUnownedHandle ());

		internal AuthenticationRequestClassUnownedHandle () : base (false)
		{
			
		}

		public AuthenticationRequestClassUnownedHandle (IntPtr ptr) : base (false)
		{
		SetHandle (ptr);
		}
		
		/// <summary>
		/// g_memdup2 duplicates exactly the struct size into new GLib memory, so the returned owned
		/// handle can be freed without affecting this view.
		/// </summary>
		public AuthenticationRequestClassOwnedHandle Copy() {
			var size = System.Runtime.InteropServices.Marshal.SizeOf<AuthenticationRequestClassData> ();
			return new AuthenticationRequestClassOwnedHandle (
				GLib.Functions.Memdup2(
					handle,
					(UIntPtr) size
				)
			);
		}

		protected override bool ReleaseHandle () => throw new Exception("UnownedHandle must not be freed");
	}
	
	public class AuthenticationRequestClassOwnedHandle : AuthenticationRequestClassHandle
	{
		internal AuthenticationRequestClassOwnedHandle () : base (true)
		{
		}

		public AuthenticationRequestClassOwnedHandle (IntPtr ptr) : base (true)
		{
		SetHandle (ptr);
		}
		
		/// <summary>
		/// The block from GLib malloc holds no earlier struct, so StructureToPtr is told not to
		/// free old contents; the default struct leaves every field at its zero value.
		/// </summary>
		public static AuthenticationRequestClassOwnedHandle Create ()
		{
			var size = Marshal.SizeOf<AuthenticationRequestClassData> ();
			var ptr = GLib.Functions.Malloc ((UIntPtr) size);
			Marshal.StructureToPtr (new AuthenticationRequestClassData (), ptr, false);
			return new AuthenticationRequestClassOwnedHandle (ptr);
		}
		
		/// <summary>
		/// Copies through a managed struct value into ptr without freeing what ptr held, so ptr
		/// must point to at least Marshal.SizeOf bytes.
		/// </summary>
		public void CopyTo (IntPtr ptr)
			=> Marshal.StructureToPtr (
				Marshal.PtrToStructure<AuthenticationRequestClassData> (this.handle),
				ptr,
				false
			);
		
		public AuthenticationRequestClassUnownedHandle UnownedCopy()
		{
			var size = System.Runtime.InteropServices.Marshal.SizeOf<AuthenticationRequestClassData> ();
			return new AuthenticationRequestClassUnownedHandle (
				GLib.Functions.Memdup2(
					handle,
					(UIntPtr) size
				)
			);
		}
		
		protected override bool ReleaseHandle ()
		{
			GLib.Functions.Free (handle);
			return true;
		}
	}
	
	public abstract class AuthenticationRequestClassArrayHandle : SafeHandle
		{
		
		public override sealed bool IsInvalid => handle == IntPtr.Zero;
		
		protected AuthenticationRequestClassArrayHandle (bool ownsHandle) : base (IntPtr.Zero, ownsHandle)
		{
		}
	}
	
	public class AuthenticationRequestClassArrayUnownedHandle : AuthenticationRequestClassArrayHandle
	{
		private static AuthenticationRequestClassArrayUnownedHandle? nullHandle;
		public static AuthenticationRequestClassArrayUnownedHandle NullHandle => nullHandle ?? (nullHandle = new AuthenticationRequestClassArrayUnownedHandle ());
		
		private int length;

		internal AuthenticationRequestClassArrayUnownedHandle () : base (false)
		{
		}

		public AuthenticationRequestClassArrayUnownedHandle (IntPtr ptr, int length) : base (false)
		{
			this.length = length;
			SetHandle (ptr);
			
		}
		public WebKit.AuthenticationRequestClass[] ToArray(int length)
			=> ToNullableArray(length) ?? throw new InvalidOperationException("Handle is invalid");
		
		/// <summary>
		/// A zero pointer yields null. Otherwise the length argument decides how many elements are
		/// read, and zero gives an empty array.
		/// </summary>
		public WebKit.AuthenticationRequestClass[]? ToNullableArray(int length)
		{
			if (IsInvalid)
				return null;
			WebKit.AuthenticationRequestClass[] ret = new WebKit.AuthenticationRequestClass[length];
			var currentPos = handle;
			// Elements are read at struct-size strides: if the struct were 16 bytes, element 2
			// would be read 32 bytes past handle.
			for (var i = 0; i < length; i++)
			{
				// Copying through a temporary unowned view gives each result element its own
				// memory, which outlives the source array.
				AuthenticationRequestClassOwnedHandle cell = new AuthenticationRequestClassUnownedHandle(currentPos).Copy();
				ret[i] = new WebKit.AuthenticationRequestClass(cell);
				currentPos += Marshal.SizeOf<AuthenticationRequestClassData> ();
			}
			return ret;
		}

		protected override bool ReleaseHandle () => throw new Exception("UnownedHandle must not be freed");
	}
	
	public class AuthenticationRequestClassArrayOwnedHandle : AuthenticationRequestClassArrayHandle
	{
		
		private unsafe AuthenticationRequestClassArrayOwnedHandle (IntPtr ptr) : base (true)
		{
			SetHandle (ptr);
		}
		
		/// <summary>
		/// MallocN allocates data.Length times size bytes in one GLib block, and each slot is
		/// filled by a byte copy; itemPtr is a typed pointer, so each increment moves it by one
		/// whole struct. For an empty array GLib returns a null pointer, which leaves the handle
		/// invalid, so release is skipped.
		/// </summary>
		public static unsafe AuthenticationRequestClassArrayOwnedHandle Create (WebKit.AuthenticationRequestClass[] data)
		{
			var size = Marshal.SizeOf<AuthenticationRequestClassData> ();
			var array = (AuthenticationRequestClassData*) GLib.Functions.MallocN ((UIntPtr)data.Length, (UIntPtr)size);
			var itemPtr = array;
			for (var i = 0; i < data.Length; i++)
			{
				// DangerousGetHandle takes no reference, so data[i] must stay alive until its
				// bytes are copied.
				var item = (AuthenticationRequestClassData*) data[i].Handle.DangerousGetHandle ();
				System.Buffer.MemoryCopy(item, itemPtr, size, size);
				itemPtr ++;
			}
			return new AuthenticationRequestClassArrayOwnedHandle ((nint)array);
		}
		
		protected override bool ReleaseHandle ()
		{
			GLib.Functions.Free (handle);
			return true;
		}
	}
}
