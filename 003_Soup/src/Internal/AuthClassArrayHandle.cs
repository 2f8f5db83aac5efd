/*
 * Wraps a native contiguous array of AuthClassData structs in SafeHandles and converts it to and
 * from managed Soup.AuthClass objects. The unowned form reads an array it never frees, duplicating
 * each element into separately owned memory. The owned form is built from managed objects by
 * copying their struct bytes into one GLib allocation, which it frees on release.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;

namespace Soup.Internal  {

	public abstract class AuthClassArrayHandle : SafeHandle {

		public override sealed bool IsInvalid {
			get { return handle == IntPtr.Zero; }
		}

		protected AuthClassArrayHandle (bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}
	}

	public class AuthClassArrayUnownedHandle : AuthClassArrayHandle {

		private static AuthClassArrayUnownedHandle nullHandle;
		public static AuthClassArrayUnownedHandle NullHandle {
			// Created lazily on first access and then shared; its zero pointer makes IsInvalid
			// true.
			get { return nullHandle ?? (nullHandle = new AuthClassArrayUnownedHandle ()); }
		}

		int length;

		internal AuthClassArrayUnownedHandle () : base (false)
		{
		}

		public AuthClassArrayUnownedHandle (IntPtr ptr, int length) : base(false)
		{
			this.length = length;
			SetHandle (ptr);
		}

		public Soup.AuthClass [] ToArray (int length)
		{
			// Same as ToNullableArray, except that an invalid (zero) handle throws instead of
			// returning null; a length of 0 gives an empty array.
			return ToNullableArray (length) ?? throw new System.InvalidOperationException("Handle is invalid");
		}
	
		public Soup.AuthClass [] ToNullableArray (int length)
		{
			if (IsInvalid)
				return null;

			var data = new Soup.AuthClass [length];
			var ptr = handle;
			for (int i = 0; i < length; i++) {
				// Each element is duplicated, so the returned objects stay valid after the native
				// array is freed.
				var objectPtr = new AuthClassUnownedHandle (ptr).Copy ();
				data [i] = new Soup.AuthClass (objectPtr);
				ptr += System.Runtime.InteropServices.Marshal.SizeOf<AuthClassData>();
			}
			return data;
		}

		protected override bool ReleaseHandle ()
		{
			// With ownsHandle false the runtime does not call this, so reaching it means a forced
			// release.
			throw new Exception ("UnownedHandle must not be freed");
		}
	}

	public class AuthClassArrayOwnedHandle : AuthClassArrayHandle {

		private AuthClassArrayOwnedHandle (IntPtr ptr) : base(true)
		{
			SetHandle (ptr);
		}

		public static unsafe AuthClassArrayOwnedHandle Create (Soup.AuthClass [] data)
		{
			var structureSize = System.Runtime.InteropServices.Marshal.SizeOf<AuthClassData>();
			// Allocates one block of data.Length × structureSize bytes; for 3 elements, slot i
			// starts at byte i × structureSize.
			var allPtr = (AuthClassData*) GLib.Functions.MallocN ((UIntPtr) data.Length, (UIntPtr) structureSize);
			var nextPtr = allPtr;
			for (int i = 0; i < data.Length; i++) {
				var element = (AuthClassData*) data [i].Handle.DangerousGetHandle ();
				System.Buffer.MemoryCopy (
					source: element, 
					destination: nextPtr, 
					destinationSizeInBytes: structureSize,
					sourceBytesToCopy: structureSize);
				// Pointer arithmetic on AuthClassData* advances by one whole struct, which matches
				// structureSize.
				nextPtr += 1;
			}
			return new AuthClassArrayOwnedHandle ((IntPtr) allPtr);
		}
	
		protected override bool ReleaseHandle ()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
