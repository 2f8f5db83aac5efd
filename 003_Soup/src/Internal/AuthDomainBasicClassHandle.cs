/*
 * Exposes a native AuthDomainBasicClassData struct, whose only readable field is its
 * AuthDomainClassData parent, through owned and unowned SafeHandles. Handles compare and hash by
 * native address. Unowned handles can be duplicated into owned memory. Owned handles allocate
 * zero-initialised blocks, copy their struct to other memory and free their block with GLib.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;

namespace Soup.Internal  {

	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	[SuppressMessage("Microsoft.Style", "IDE1006:Naming rule violation", Justification="Stop complaining..")]
	public abstract class AuthDomainBasicClassHandle : SafeHandle {

		public override sealed bool IsInvalid {
			get { return handle == IntPtr.Zero; }
		}

		protected AuthDomainBasicClassHandle (bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}

		public AuthDomainClassData GetParentClass ()
		{
			if (IsClosed || IsInvalid)
				throw new InvalidOperationException ("Handle is closed or invalid");
			
			// Rejects a closed or zero handle first, then marshals the whole struct and returns
			// only its parent part.
			return Marshal.PtrToStructure<AuthDomainBasicClassData>(handle).ParentClass;
		}

		public bool Equals(AuthDomainBasicClassHandle other)
		{
			if (other == null)
				return false;
			
			if (ReferenceEquals (this, other))
				return true;
			
			// Compares pointer values, so separate handle objects over the same native struct are
			// equal.
			return this.handle.Equals(other.handle);
		}

		public override bool Equals(object obj)
		{
			if (this == obj)
				return true;
			
			return Equals(obj as AuthDomainBasicClassHandle);
		}

		public override int GetHashCode()
		{
			return this.handle.GetHashCode();
		}
	}

	public class AuthDomainBasicClassUnownedHandle : AuthDomainBasicClassHandle {

		private static AuthDomainBasicClassUnownedHandle nullHandle;
		public static AuthDomainBasicClassUnownedHandle NullHandle {
			get { return nullHandle ?? (nullHandle = new AuthDomainBasicClassUnownedHandle ()); }
		}

		internal AuthDomainBasicClassUnownedHandle () : base (false)
		{
		}

		public AuthDomainBasicClassUnownedHandle (IntPtr ptr) : base (false)
		{
			SetHandle (ptr);
		}

		public AuthDomainBasicClassOwnedHandle Copy ()
		{
			var byteCount = System.Runtime.InteropServices.Marshal.SizeOf<AuthDomainBasicClassData>();
			// Duplicates exactly one struct's bytes; the new block is freed when the owned handle
			// is released.
			return new AuthDomainBasicClassOwnedHandle (GLib.Functions.Memdup2 (handle, (UIntPtr) byteCount));
		}

		protected override bool ReleaseHandle ()
		{
			throw new Exception ("UnownedHandle must not be freed");
		}
	}
	
	public class AuthDomainBasicClassOwnedHandle : AuthDomainBasicClassHandle {

		internal AuthDomainBasicClassOwnedHandle () : base (true)
		{
		}

		public AuthDomainBasicClassOwnedHandle (IntPtr ptr) : base (true)
		{
			SetHandle (ptr);
		}
		
		public static AuthDomainBasicClassOwnedHandle Create ()
		{
			var byteCount = System.Runtime.InteropServices.Marshal.SizeOf<AuthDomainBasicClassData>();
			var ptr = GLib.Functions.Malloc ((UIntPtr) byteCount);
			// The default struct is written so that a newly created handle starts with every field
			// zeroed.
			Marshal.StructureToPtr<AuthDomainBasicClassData>(default, ptr, false);
			return new AuthDomainBasicClassOwnedHandle (ptr);
		}

		public void CopyTo (IntPtr ptr)
		{
			var structValue = Marshal.PtrToStructure<AuthDomainBasicClassData>(this.handle);
			// Marshals out and back in; false leaves the destination's previous contents unfreed.
			Marshal.StructureToPtr<AuthDomainBasicClassData>(structValue, ptr, false);
		}

		public AuthDomainBasicClassUnownedHandle UnownedCopy ()
		{
			var byteCount = System.Runtime.InteropServices.Marshal.SizeOf<AuthDomainBasicClassData>();
			// The new copy is held by a non-owning handle, so releasing that handle does not free
			// the copy.
			return new AuthDomainBasicClassUnownedHandle (GLib.Functions.Memdup2 (handle, (UIntPtr) byteCount));
		}

		protected override bool ReleaseHandle ()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
