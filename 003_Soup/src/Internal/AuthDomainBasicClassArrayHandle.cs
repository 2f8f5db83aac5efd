/*
 * Wraps a native array of AuthDomainBasicClassData structs laid out back to back, and converts it
 * to and from managed Soup.AuthDomainBasicClass objects. Reading goes through the unowned handle,
 * which duplicates each struct before wrapping it. Writing goes through the owned handle, which
 * packs copies of the managed objects' structs into one GLib block that it frees on release.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;

namespace Soup.Internal  {

	public abstract class AuthDomainBasicClassArrayHandle : SafeHandle {

		public override sealed bool IsInvalid {
			get { return handle == IntPtr.Zero; }
		}

		protected AuthDomainBasicClassArrayHandle (bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}
	}

	public class AuthDomainBasicClassArrayUnownedHandle : AuthDomainBasicClassArrayHandle {

		private static AuthDomainBasicClassArrayUnownedHandle nullHandle;
		public static AuthDomainBasicClassArrayUnownedHandle NullHandle {
			// Created lazily on first access and then shared; its zero pointer makes IsInvalid
			// true.
			get { return nullHandle ?? (nullHandle = new AuthDomainBasicClassArrayUnownedHandle ()); }
		}

		int length;

		internal AuthDomainBasicClassArrayUnownedHandle () : base (false)
		{
		}

		public AuthDomainBasicClassArrayUnownedHandle (IntPtr ptr, int length) : base(false)
		{
			this.length = length;
			SetHandle (ptr);
		}

		public Soup.AuthDomainBasicClass [] ToArray (int length)
		{
			// Turns ToNullableArray's null for an invalid handle into an
			// InvalidOperationException.
			return ToNullableArray (length) ?? throw new System.InvalidOperationException("Handle is invalid");
		}
	
		public Soup.AuthDomainBasicClass [] ToNullableArray (int length)
		{
			if (IsInvalid)
				return null;

			var data = new Soup.AuthDomainBasicClass [length];
			var ptr = handle;
			for (int i = 0; i < length; i++) {
				// Copy gives each managed element its own memory, independent of the array's
				// lifetime.
				var objectPtr = new AuthDomainBasicClassUnownedHandle (ptr).Copy ();
				data [i] = new Soup.AuthDomainBasicClass (objectPtr);
				ptr += System.Runtime.InteropServices.Marshal.SizeOf<AuthDomainBasicClassData>();
			}
			return data;
		}

		protected override bool ReleaseHandle ()
		{
			// This handle does not own the array, so the runtime should never release it; the
			// throw catches a forced release.
			throw new Exception ("UnownedHandle must not be freed");
		}
	}

	public class AuthDomainBasicClassArrayOwnedHandle : AuthDomainBasicClassArrayHandle {

		private AuthDomainBasicClassArrayOwnedHandle (IntPtr ptr) : base(true)
		{
			SetHandle (ptr);
		}

		public static unsafe AuthDomainBasicClassArrayOwnedHandle Create (Soup.AuthDomainBasicClass [] data)
		{
			var structureSize = System.Runtime.InteropServices.Marshal.SizeOf<AuthDomainBasicClassData>();
			// Allocates count × size bytes in one call; with 2 elements the second struct starts
			// structureSize bytes in.
			var allPtr = (AuthDomainBasicClassData*) GLib.Functions.MallocN ((UIntPtr) data.Length, (UIntPtr) structureSize);
			var nextPtr = allPtr;
			for (int i = 0; i < data.Length; i++) {
				var element = (AuthDomainBasicClassData*) data [i].Handle.DangerousGetHandle ();
				System.Buffer.MemoryCopy (
					source: element, 
					destination: nextPtr, 
					destinationSizeInBytes: structureSize,
					sourceBytesToCopy: structureSize);
				// Adds one AuthDomainBasicClassData to the typed pointer, which is structureSize
				// bytes.
				nextPtr += 1;
			}
			return new AuthDomainBasicClassArrayOwnedHandle ((IntPtr) allPtr);
		}
	
		protected override bool ReleaseHandle ()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
