namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Native form of the Basic password check; the handlers in AuthDomainBasic.cs wrap it.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool AuthDomainBasicAuthCallback(IntPtr domain, IntPtr msg, GLib.Internal.NonNullableUtf8StringHandle username, GLib.Internal.NonNullableUtf8StringHandle password, IntPtr userData);
}
