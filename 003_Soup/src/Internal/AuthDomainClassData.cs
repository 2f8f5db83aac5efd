/*
 * Sequential mirror of the native auth domain class structure: the GObject class data, three Cdecl
 * callback pointers, then reserved padding.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[StructLayout(LayoutKind.Sequential)]
	public partial struct AuthDomainClassData
	{
		public GObject.Internal.ObjectClassData ParentClass;
		public AcceptsCallback Accepts;
		public ChallengeCallback Challenge;
		public CheckPasswordCallback CheckPassword;
		public PaddingInlineArray Padding;

		/// <summary>
		/// The result comes back in an owned string handle, unlike the header, which is passed in
		/// as a plain handle.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate GLib.Internal.NonNullableUtf8StringOwnedHandle AcceptsCallback(IntPtr domain, IntPtr msg, GLib.Internal.NonNullableUtf8StringHandle header);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate GLib.Internal.NonNullableUtf8StringOwnedHandle ChallengeCallback(IntPtr domain, IntPtr msg);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate bool CheckPasswordCallback(IntPtr domain, IntPtr msg, GLib.Internal.NonNullableUtf8StringHandle username, GLib.Internal.NonNullableUtf8StringHandle password);

		/// <summary>
		/// Six pointer-sized slots, produced by InlineArray repeating the one field.
		/// </summary>
		[System.Runtime.CompilerServices.InlineArray(6)]
		public struct PaddingInlineArray
		{
			private IntPtr _element0;
		}
	}
}
