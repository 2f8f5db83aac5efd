/*
 * Gives managed access to a native AuthClassData struct through a SafeHandle, with one getter per
 * struct field. Each getter rejects a closed or zero handle, then marshals the whole struct out of
 * native memory and returns a single field, so each value reflects the memory at the moment of the
 * call. The unowned subclass views memory it never frees and can duplicate it into an owned block.
 * The owned subclass allocates, copies and frees its block with GLib.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;

namespace Soup.Internal  {

	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	[SuppressMessage("Microsoft.Style", "IDE1006:Naming rule violation", Justification="Stop complaining..")]
	public abstract class AuthClassHandle : SafeHandle {

		public override sealed bool IsInvalid {
			get { return handle == IntPtr.Zero; }
		}

		protected AuthClassHandle (bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}

		public GObject.Internal.ObjectClassData GetParentClass ()
		{
			if (IsClosed || IsInvalid)
				throw new InvalidOperationException ("Handle is closed or invalid");
			
			// PtrToStructure copies the entire struct on every call, so reading several fields
			// this way marshals the struct once per field.
			return Marshal.PtrToStructure<AuthClassData>(handle).ParentClass;
		}

		public IntPtr GetSchemeName ()
		{
			if (IsClosed || IsInvalid)
				throw new InvalidOperationException ("Handle is closed or invalid");
			
			return Marshal.PtrToStructure<AuthClassData>(handle).SchemeName;
		}

		public uint GetStrength ()
		{
			if (IsClosed || IsInvalid)
				throw new InvalidOperationException ("Handle is closed or invalid");
			
			return Marshal.PtrToStructure<AuthClassData>(handle).Strength;
		}

		public AuthClassData.UpdateCallback GetUpdate ()
		{
			if (IsClosed || IsInvalid)
				throw new InvalidOperationException ("Handle is closed or invalid");
			
			return Marshal.PtrToStructure<AuthClassData>(handle).Update;
		}

		public AuthClassData.GetProtectionSpaceCallback GetGetProtectionSpace ()
		{
			if (IsClosed || IsInvalid)
				throw new InvalidOperationException ("Handle is closed or invalid");
			
			return Marshal.PtrToStructure<AuthClassData>(handle).GetProtectionSpace;
		}

		public AuthClassData.AuthenticateCallback GetAuthenticate ()
		{
			if (IsClosed || IsInvalid)
				throw new InvalidOperationException ("Handle is closed or invalid");
			
			return Marshal.PtrToStructure<AuthClassData>(handle).Authenticate;
		}

		public AuthClassData.IsAuthenticatedCallback GetIsAuthenticated ()
		{
			if (IsClosed || IsInvalid)
				throw new InvalidOperationException ("Handle is closed or invalid");
			
			return Marshal.PtrToStructure<AuthClassData>(handle).IsAuthenticated;
		}

		public AuthClassData.GetAuthorizationCallback GetGetAuthorization ()
		{
			if (IsClosed || IsInvalid)
				throw new InvalidOperationException ("Handle is closed or invalid");
			
			return Marshal.PtrToStructure<AuthClassData>(handle).GetAuthorization;
		}

		public AuthClassData.IsReadyCallback GetIsReady ()
		{
			if (IsClosed || IsInvalid)
				throw new InvalidOperationException ("Handle is closed or invalid");
			
			return Marshal.PtrToStructure<AuthClassData>(handle).IsReady;
		}

		public AuthClassData.CanAuthenticateCallback GetCanAuthenticate ()
		{
			if (IsClosed || IsInvalid)
				throw new InvalidOperationException ("Handle is closed or invalid");
			
			return Marshal.PtrToStructure<AuthClassData>(handle).CanAuthenticate;
		}

		public AuthClassData.PaddingInlineArray GetPadding ()
		{
			if (IsClosed || IsInvalid)
				throw new InvalidOperationException ("Handle is closed or invalid");
			
			return Marshal.PtrToStructure<AuthClassData>(handle).Padding;
		}

		public bool Equals(AuthClassHandle other)
		{
			if (other == null)
				return false;
			
			if (ReferenceEquals (this, other))
				return true;
			
			// Equality is by native address: two distinct handle objects over the same struct
			// compare equal, and GetHashCode hashes that same address to stay consistent.
			return this.handle.Equals(other.handle);
		}

		public override bool Equals(object obj)
		{
			// SafeHandle defines no == overload, so this is a reference check before the typed
			// comparison; an object that is not an AuthClassHandle becomes null and yields false.
			if (this == obj)
				return true;
			
			return Equals(obj as AuthClassHandle);
		}

		public override int GetHashCode()
		{
			return this.handle.GetHashCode();
		}
	}

	public class AuthClassUnownedHandle : AuthClassHandle {

		private static AuthClassUnownedHandle nullHandle;
		public static AuthClassUnownedHandle NullHandle {
			// Created lazily on first access and then shared; its zero pointer makes IsInvalid
			// true.
			get { return nullHandle ?? (nullHandle = new AuthClassUnownedHandle ()); }
		}

		internal AuthClassUnownedHandle () : base (false)
		{
		}

		public AuthClassUnownedHandle (IntPtr ptr) : base (false)
		{
			SetHandle (ptr);
		}

		public AuthClassOwnedHandle Copy ()
		{
			var byteCount = System.Runtime.InteropServices.Marshal.SizeOf<AuthClassData>();
			// Memdup2 allocates a new block and copies sizeof(AuthClassData) bytes into it; the
			// owned handle frees that block with GLib Free when released.
			return new AuthClassOwnedHandle (GLib.Functions.Memdup2 (handle, (UIntPtr) byteCount));
		}

		protected override bool ReleaseHandle ()
		{
			// Because ownsHandle is false the runtime does not call this; the throw flags any
			// forced release.
			throw new Exception ("UnownedHandle must not be freed");
		}
	}
	
	public class AuthClassOwnedHandle : AuthClassHandle {

		internal AuthClassOwnedHandle () : base (true)
		{
		}

		public AuthClassOwnedHandle (IntPtr ptr) : base (true)
		{
			SetHandle (ptr);
		}
		
		public static AuthClassOwnedHandle Create ()
		{
			var byteCount = System.Runtime.InteropServices.Marshal.SizeOf<AuthClassData>();
			var ptr = GLib.Functions.Malloc ((UIntPtr) byteCount);
			// Writing a default struct sets every field to its zero or null value, so the getters
			// never read uninitialised memory; false skips freeing old contents, since the block
			// is new.
			Marshal.StructureToPtr<AuthClassData>(default, ptr, false);
			return new AuthClassOwnedHandle (ptr);
		}

		public void CopyTo (IntPtr ptr)
		{
			var structValue = Marshal.PtrToStructure<AuthClassData>(this.handle);
			// Round-trips through a managed copy of the struct; false means whatever ptr held
			// before is overwritten without freeing anything it referenced.
			Marshal.StructureToPtr<AuthClassData>(structValue, ptr, false);
		}

		public AuthClassUnownedHandle UnownedCopy ()
		{
			var byteCount = System.Runtime.InteropServices.Marshal.SizeOf<AuthClassData>();
			// The duplicate is wrapped without ownership, so disposing the returned handle does
			// not free it.
			return new AuthClassUnownedHandle (GLib.Functions.Memdup2 (handle, (UIntPtr) byteCount));
		}

		protected override bool ReleaseHandle ()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
