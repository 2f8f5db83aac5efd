/*
 * Mirrors the native auth class structure field by field in sequential layout so it can be copied
 * to and from unmanaged memory. The field order must match the native one.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public partial struct AuthClassData
	{
		/// <summary>
		/// Comes first so the structure begins with the GObject class data it extends.
		/// </summary>
		public GObject.Internal.ObjectClassData ParentClass;
		/// <summary>
		/// Kept as a raw pointer, and nothing here converts or frees the string it points to.
		/// </summary>
		public IntPtr SchemeName;
		public uint Strength;
		public UpdateCallback Update;
		public GetProtectionSpaceCallback GetProtectionSpace;
		public AuthenticateCallback Authenticate;
		public IsAuthenticatedCallback IsAuthenticated;
		public GetAuthorizationCallback GetAuthorization;
		public IsReadyCallback IsReady;
		public CanAuthenticateCallback CanAuthenticate;
		public PaddingInlineArray Padding;

		/// <summary>
		/// Each callback field is marshaled as a native function pointer, using the Cdecl
		/// convention declared on its delegate.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate bool UpdateCallback(IntPtr auth, IntPtr msg, GLib.Internal.HashTableHandle authHeader);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate GLib.Internal.SListOwnedHandle GetProtectionSpaceCallback(IntPtr auth, GLib.Internal.UriHandle sourceUri);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void AuthenticateCallback(IntPtr auth, GLib.Internal.NonNullableUtf8StringHandle username, GLib.Internal.NonNullableUtf8StringHandle password);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate bool IsAuthenticatedCallback(IntPtr auth);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate GLib.Internal.NonNullableUtf8StringOwnedHandle GetAuthorizationCallback(IntPtr auth, IntPtr msg);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate bool IsReadyCallback(IntPtr auth, IntPtr msg);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate bool CanAuthenticateCallback(IntPtr auth);

		/// <summary>
		/// InlineArray repeats the single pointer field six times, reserving six pointer-sized
		/// slots at the end.
		/// </summary>
		[System.Runtime.CompilerServices.InlineArray(6)]
		public struct PaddingInlineArray
		{
			private IntPtr _element0;
		}
	}
}
