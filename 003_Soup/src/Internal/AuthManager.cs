/*
 * Static P/Invoke bindings into the native Soup library for the auth manager. The manager is
 * passed as a raw pointer, which keeps nothing alive.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class AuthManager
	{
		/// <summary>
		/// Returns the native type id as a pointer-sized unsigned value.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_auth_manager_get_type")]
		public static extern UIntPtr GetGType();

		[DllImport("Soup", EntryPoint = "soup_auth_manager_clear_cached_credentials")]
		public static extern void ClearCachedCredentials(IntPtr manager);

		[DllImport("Soup", EntryPoint = "soup_auth_manager_use_auth")]
		public static extern void UseAuth(IntPtr manager, GLib.Internal.UriHandle uri, IntPtr auth);
	}
}
