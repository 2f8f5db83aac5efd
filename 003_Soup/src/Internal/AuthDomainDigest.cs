namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// #SoupAuthDomainDigest handles <literal>digest</literal> authentication (#The
	/// Digest access authentication - https://www.ietf.org/rfc/rfc2617.txt).
	/// As with all #SoupAuthDomain<!-- -->s, you can add paths to the auth
	/// domain with methods like soup_auth_domain_add_path(), and authentication
	/// is required under those paths. You must also set a
	/// <link linkend="SoupAuthDomainDigest--auth-callback">auth-callback</link>
	/// to determine whether a given username is allowed to access the
	/// domain.
	/// </summary>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class AuthDomainDigest
	{
		/// <summary>
		/// Gets the GType from the native library
		/// </summary>
		/// <returns>The GType</returns>
		[DllImport("Soup", EntryPoint = "soup_auth_domain_digest_get_type")]
		public static extern nuint GetGType();

		/// <summary>
		/// Encodes <parameter>username</parameter>,
		/// <parameter>realm</parameter>, and <parameter>password</parameter> appropriately for the
		/// authentication algorithm.
		/// </summary>
		/// <param name="username">a username</param>
		/// <param name="realm">an authentication domain</param>
		/// <param name="password">a password</param>
		/// <returns>an encoded value that corresponds to <parameter>username</parameter>. You
		/// must call g_free() on this value when you are done with it.</returns>
		[DllImport("Soup", EntryPoint = "soup_auth_domain_digest_encode_password")]
		public static extern GLib.Internal.NonNullableUtf8StringOwnedHandle EncodePassword(GLib.Internal.NonNullableUtf8StringHandle username, GLib.Internal.NonNullableUtf8StringHandle realm, GLib.Internal.NonNullableUtf8StringHandle password);

		/// <summary>
		/// Sets up basic or digest auth on <parameter>domain</parameter>, using
		/// <parameter>callback</parameter> to get password information.
		/// </summary>
		/// <param name="domain">the domain</param>
		/// <param name="callback">the callback to use for <parameter>domain</parameter></param>
		/// <param name="userData">data passed to <parameter>callback</parameter></param>
		/// <param name="dnotify">destroy notifier to use when the <parameter>domain</parameter> is destroyed</param>
		[DllImport("Soup", EntryPoint = "soup_auth_domain_digest_set_auth_callback")]
		public static extern void SetAuthCallback(IntPtr domain, AuthDomainDigestAuthCallback callback, IntPtr userData, GLib.Internal.DestroyNotify dnotify);
	}
}
