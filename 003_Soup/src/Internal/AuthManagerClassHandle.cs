/*
 * Defines the auth manager class structure and a SafeHandle that owns one GLib allocation of it.
 * Create allocates and zeroes the memory, and ReleaseHandle returns it to GLib when the handle is
 * disposed or finalized.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public partial struct AuthManagerClassData
	{
		public GObject.Internal.ObjectClassData ParentClass;
	}

	/// <summary>
	/// Handle to one AuthManagerClass structure; compared by address.
	/// </summary>
	public abstract class AuthManagerClassHandle : SafeHandle
	{
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		/// <summary>
		/// Starts with a zero pointer, which IsInvalid treats as invalid until SetHandle stores a
		/// real one.
		/// </summary>
		protected AuthManagerClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}

		public bool Equals(AuthManagerClassHandle? other) => other is not null && handle.Equals(other.handle);

		public override bool Equals(object? obj) => obj is AuthManagerClassHandle other && Equals(other);

		public override int GetHashCode() => handle.GetHashCode();
	}

	public class AuthManagerClassOwnedHandle : AuthManagerClassHandle
	{
		public AuthManagerClassOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// A zeroed structure in fresh GLib memory, freed with the handle.
		/// </summary>
		public static AuthManagerClassOwnedHandle Create()
		{
			var ptr = GLib.Functions.Malloc((UIntPtr) Marshal.SizeOf<AuthManagerClassData>());
			// fDeleteOld is false because the fresh block holds nothing to release before the
			// default value is written.
			Marshal.StructureToPtr<AuthManagerClassData>(default, ptr, false);
			return new AuthManagerClassOwnedHandle(ptr);
		}

		protected override bool ReleaseHandle()
		{
			GLib.Functions.Free(handle);
			return true;
		}
	}
}
