/*
 * Wraps a pointer to a native AuthDomainClassData struct in SafeHandle subclasses that differ only
 * in who frees the memory. Unowned handles never free it; owned handles free it with GLib's free
 * when released. The abstract base supplies field getters, each of which marshals the whole struct
 * and returns one field, and it treats two handles as equal when they hold the same address. Copy
 * turns an unowned pointer into an owned, byte-for-byte duplicate, and Create allocates a new
 * owned struct with default fields.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// A Safe handle around a native AuthDomainClass
	/// </summary>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public abstract class AuthDomainClassHandle : SafeHandle
	{
		/// <summary>
		/// A zero pointer counts as invalid, so NullHandle and parameterless handles make every
		/// getter throw.
		/// </summary>
		public sealed override bool IsInvalid
		{
			get { return handle == IntPtr.Zero; }
		}

		/// <summary>
		/// Every handle starts at zero, and subclasses set the real address with SetHandle
		/// afterwards; ownsHandle decides whether SafeHandle will ever call ReleaseHandle.
		/// </summary>
		protected AuthDomainClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{

		}

		/// <summary>
		/// The whole struct is copied into managed memory on each call, so the returned value is a
		/// snapshot that later native writes won't change.
		/// </summary>
		public GObject.Internal.ObjectClassData GetParentClass()
		{
			if(IsClosed || IsInvalid)
				throw new InvalidOperationException("Handle is closed or invalid");
			AuthDomainClassData dataObject = Marshal.PtrToStructure<AuthDomainClassData>(handle);
			return dataObject.ParentClass;
		}

		public AuthDomainClassData.AcceptsCallback GetAccepts()
		{
			if(IsClosed || IsInvalid)
				throw new InvalidOperationException("Handle is closed or invalid");
			AuthDomainClassData dataObject = Marshal.PtrToStructure<AuthDomainClassData>(handle);
			return dataObject.Accepts;
		}

		public AuthDomainClassData.ChallengeCallback GetChallenge()
		{
			if(IsClosed || IsInvalid)
				throw new InvalidOperationException("Handle is closed or invalid");
			AuthDomainClassData dataObject = Marshal.PtrToStructure<AuthDomainClassData>(handle);
			return dataObject.Challenge;
		}

		public AuthDomainClassData.CheckPasswordCallback GetCheckPassword()
		{
			if(IsClosed || IsInvalid)
				throw new InvalidOperationException("Handle is closed or invalid");
			AuthDomainClassData dataObject = Marshal.PtrToStructure<AuthDomainClassData>(handle);
			return dataObject.CheckPassword;
		}

		public AuthDomainClassData.PaddingInlineArray GetPadding()
		{
			if(IsClosed || IsInvalid)
				throw new InvalidOperationException("Handle is closed or invalid");
			AuthDomainClassData dataObject = Marshal.PtrToStructure<AuthDomainClassData>(handle);
			return dataObject.Padding;
		}

		/// <summary>
		/// Equality is by address only: an owned and an unowned handle over the same pointer are
		/// equal, while two copies with identical bytes at different addresses are not.
		/// </summary>
		public bool Equals(AuthDomainClassHandle other)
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
			// Any object that is null or not an AuthDomainClassHandle yields false through the
			// null-conditional.
			return (obj as AuthDomainClassHandle)?.Equals(this) ?? false;
		}

		/// <summary>
		/// Hashing the address keeps the hash consistent with the address-based Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return handle.GetHashCode();
		}
	}

	/// <summary>
	/// A safehandle representing an Unowned pointer of type AuthDomainClassHandle
	/// </summary>
	public class AuthDomainClassUnownedHandle : AuthDomainClassHandle
	{
		/// <summary>
		/// This is a lazily created shared instance with a zero pointer, usable wherever a null
		/// handle is needed.
		/// </summary>
		private static AuthDomainClassUnownedHandle nullHandle;
		public static AuthDomainClassUnownedHandle NullHandle
		{
			get { return nullHandle ?? (nullHandle = new AuthDomainClassUnownedHandle()); }
		}

		internal AuthDomainClassUnownedHandle() : base(false)
		{

		}

		public AuthDomainClassUnownedHandle(IntPtr ptr) : base(false)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// Returns an owned copy of the handle
		/// </summary>
		public AuthDomainClassOwnedHandle Copy()
		{
			// Exactly one struct's worth of bytes is duplicated with g_memdup2, so the copy is
			// shallow: embedded callback pointers are copied as they are, and the source is left
			// untouched.
			int size = Marshal.SizeOf<AuthDomainClassData>();
			return new AuthDomainClassOwnedHandle(GLib.Functions.Memdup2(handle, (nuint)size));
		}

		/// <summary>
		/// Because the base was built with ownsHandle false, SafeHandle does not call this; the
		/// throw only signals misuse.
		/// </summary>
		protected override bool ReleaseHandle()
		{
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	/// <summary>
	/// A safehandle representing an Owned pointer of type AuthDomainClassHandle
	/// </summary>
	public class AuthDomainClassOwnedHandle : AuthDomainClassHandle
	{
		internal AuthDomainClassOwnedHandle() : base(true)
		{

		}

		public AuthDomainClassOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		public static AuthDomainClassOwnedHandle Create()
		{
			// The default struct is written over the fresh g_malloc block so fields start zeroed
			// instead of holding garbage; fDeleteOld is false because there are no old contents to
			// free.
			IntPtr ptr = GLib.Functions.Malloc((nuint)Marshal.SizeOf<AuthDomainClassData>());
			Marshal.StructureToPtr(new AuthDomainClassData(), ptr, false);
			return new AuthDomainClassOwnedHandle(ptr);
		}

		/// <summary>
		/// Copies the owned data in this handle to the given target native memory area handle
		/// </summary>
		/// <param name="ptr">An unowned pointer to a region of memory which can hold AuthDomainClassHandle</param>
		public void CopyTo(IntPtr ptr)
		{
			// The copy goes through a managed struct; ptr must have room for one struct, and its
			// previous contents are overwritten without being released.
			Marshal.StructureToPtr(Marshal.PtrToStructure<AuthDomainClassData>(handle), ptr, false);
		}

		/// <summary>
		/// Copies the data into a new independent handle.
		/// </summary>
		public AuthDomainClassUnownedHandle UnownedCopy()
		{
			int size = Marshal.SizeOf<AuthDomainClassData>();
			// The duplicated memory belongs to the caller, since an unowned handle never frees
			// what it wraps.
			return new AuthDomainClassUnownedHandle(GLib.Functions.Memdup2(handle, (nuint)size));
		}

		protected override bool ReleaseHandle()
		{
			// Returning true tells SafeHandle that the release succeeded, so it won't retry.
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
