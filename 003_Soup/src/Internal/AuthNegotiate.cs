/*
 * Bindings for the Negotiate auth type id and for the native check of whether Negotiate is
 * supported, which returns a plain bool.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class AuthNegotiate
	{
		[DllImport("Soup", EntryPoint = "soup_auth_negotiate_get_type")]
		public static extern UIntPtr GetGType();

		[DllImport("Soup", EntryPoint = "soup_auth_negotiate_supported")]
		public static extern bool Supported();
	}
}
