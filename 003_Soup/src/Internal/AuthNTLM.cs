/*
 * Binds only the NTLM auth type id and exposes no other native calls.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class AuthNTLM
	{
		[DllImport("Soup", EntryPoint = "soup_auth_ntlm_get_type")]
		public static extern UIntPtr GetGType();
	}
}
