/*
 * Wraps a pointer to a native AuthDomainDigestClassData struct in the same owned and unowned
 * handle pattern used for the plain class struct. Only owned handles free their memory, through
 * GLib's free. The single getter returns the embedded AuthDomainClassData, so callers can read the
 * parent class struct from a digest class pointer.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public abstract class AuthDomainDigestClassHandle : SafeHandle
	{
		/// <summary>
		/// A zero address means invalid, which makes GetParentClass throw on NullHandle.
		/// </summary>
		public sealed override bool IsInvalid
		{
			get { return handle == IntPtr.Zero; }
		}

		protected AuthDomainDigestClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{

		}

		/// <summary>
		/// The full struct is marshalled on each call, and the nested parent struct returned is a
		/// managed snapshot rather than a view into native memory.
		/// </summary>
		public AuthDomainClassData GetParentClass()
		{
			if(IsClosed || IsInvalid)
				throw new InvalidOperationException("Handle is closed or invalid");
			AuthDomainDigestClassData dataObject = Marshal.PtrToStructure<AuthDomainDigestClassData>(handle);
			return dataObject.ParentClass;
		}

		/// <summary>
		/// Handles compare by raw address, regardless of whether they are owned or unowned.
		/// </summary>
		public bool Equals(AuthDomainDigestClassHandle other)
		{
			if(other == null)
				return false;
			else if(ReferenceEquals(this, other))
				return true;
			return handle.Equals(other.handle);
		}

		public override bool Equals(object obj)
		{
			if(ReferenceEquals(this, obj))
				return true;
			// A null argument or one of another type gives false.
			return (obj as AuthDomainDigestClassHandle)?.Equals(this) ?? false;
		}

		public override int GetHashCode()
		{
			return handle.GetHashCode();
		}
	}

	public class AuthDomainDigestClassUnownedHandle : AuthDomainDigestClassHandle
	{
		private static AuthDomainDigestClassUnownedHandle nullHandle;
		public static AuthDomainDigestClassUnownedHandle NullHandle
		{
			get { return nullHandle ?? (nullHandle = new AuthDomainDigestClassUnownedHandle()); }
		}

		internal AuthDomainDigestClassUnownedHandle() : base(false)
		{

		}

		public AuthDomainDigestClassUnownedHandle(IntPtr ptr) : base(false)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// Returns an owned copy of the handle
		/// </summary>
		public AuthDomainDigestClassOwnedHandle Copy()
		{
			int size = Marshal.SizeOf<AuthDomainDigestClassData>();
			// This is a shallow byte copy of one struct into new GLib memory, which the returned
			// owned handle frees on release.
			return new AuthDomainDigestClassOwnedHandle(GLib.Functions.Memdup2(handle, (nuint)size));
		}

		protected override bool ReleaseHandle()
		{
			// Unowned handles are built with ownsHandle false, so SafeHandle never invokes this.
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	public class AuthDomainDigestClassOwnedHandle : AuthDomainDigestClassHandle
	{
		internal AuthDomainDigestClassOwnedHandle() : base(true)
		{

		}

		public AuthDomainDigestClassOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		public static AuthDomainDigestClassOwnedHandle Create()
		{
			IntPtr ptr = GLib.Functions.Malloc((nuint)Marshal.SizeOf<AuthDomainDigestClassData>());
			// Fields are default-initialised so the new allocation holds no uninitialised values.
			Marshal.StructureToPtr(new AuthDomainDigestClassData(), ptr, false);
			return new AuthDomainDigestClassOwnedHandle(ptr);
		}

		/// <summary>
		/// Copies the owned data in this handle to the given target native memory area handle
		/// </summary>
		/// <param name="ptr">An unowned pointer to a region of memory which can hold AuthDomainDigestClassHandle</param>
		public void CopyTo(IntPtr ptr)
		{
			// The target must be large enough for one struct, and its old contents are not
			// released before they are overwritten.
			Marshal.StructureToPtr(Marshal.PtrToStructure<AuthDomainDigestClassData>(handle), ptr, false);
		}

		/// <summary>
		/// Copies the data into a new independent handle.
		/// </summary>
		public AuthDomainDigestClassUnownedHandle UnownedCopy()
		{
			int size = Marshal.SizeOf<AuthDomainDigestClassData>();
			// Nothing frees this duplicate automatically, because unowned handles never release
			// their memory.
			return new AuthDomainDigestClassUnownedHandle(GLib.Functions.Memdup2(handle, (nuint)size));
		}

		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
