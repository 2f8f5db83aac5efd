/*
 * Static bindings to the native cookie jar: creating one, adding, setting, deleting and listing
 * cookies, reading the cookie string for a URI, and the accept policy. The jar always travels as a
 * raw pointer, while cookies and URIs pass as handles, so owned and unowned cookie handles are
 * accepted alike.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class CookieJar
	{
		[DllImport("Soup", EntryPoint = "soup_cookie_jar_get_type")]
		public static extern UIntPtr GetGType();

		[DllImport("Soup", EntryPoint = "soup_cookie_jar_add_cookie")]
		public static extern void AddCookie(IntPtr jar, Soup.Internal.CookieHandle cookie);

		/// <summary>
		/// Unlike AddCookie, this also takes the request URI and the first-party URI.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_cookie_jar_add_cookie_full")]
		public static extern void AddCookieFull(IntPtr jar, Soup.Internal.CookieHandle cookie, GLib.Internal.UriHandle uri, GLib.Internal.UriHandle firstParty);

		/// <summary>
		/// The first-party URI comes before the cookie, the reverse of the order in AddCookieFull.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_cookie_jar_add_cookie_with_first_party")]
		public static extern void AddCookieWithFirstParty(IntPtr jar, GLib.Internal.UriHandle firstParty, Soup.Internal.CookieHandle cookie);

		/// <summary>
		/// Lists come back in an owned SList handle.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_cookie_jar_all_cookies")]
		public static extern GLib.Internal.SListOwnedHandle AllCookies(IntPtr jar);

		[DllImport("Soup", EntryPoint = "soup_cookie_jar_delete_cookie")]
		public static extern void DeleteCookie(IntPtr jar, Soup.Internal.CookieHandle cookie);

		[DllImport("Soup", EntryPoint = "soup_cookie_jar_get_accept_policy")]
		public static extern Soup.CookieJarAcceptPolicy GetAcceptPolicy(IntPtr jar);

		[DllImport("Soup", EntryPoint = "soup_cookie_jar_get_cookie_list")]
		public static extern GLib.Internal.SListOwnedHandle GetCookieList(IntPtr jar, GLib.Internal.UriHandle uri, bool forHttp);

		/// <summary>
		/// Three bools follow the three URI handles, in the order forHttp, isSafeMethod,
		/// isTopLevelNavigation; swapping them still compiles but changes the query.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_cookie_jar_get_cookie_list_with_same_site_info")]
		public static extern GLib.Internal.SListOwnedHandle GetCookieListWithSameSiteInfo(IntPtr jar, GLib.Internal.UriHandle uri, GLib.Internal.UriHandle topLevel, GLib.Internal.UriHandle siteForCookies, bool forHttp, bool isSafeMethod, bool isTopLevelNavigation);

		/// <summary>
		/// The result is a nullable owned string, so callers must handle null.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_cookie_jar_get_cookies")]
		public static extern GLib.Internal.NullableUtf8StringOwnedHandle GetCookies(IntPtr jar, GLib.Internal.UriHandle uri, bool forHttp);

		[DllImport("Soup", EntryPoint = "soup_cookie_jar_is_persistent")]
		public static extern bool IsPersistent(IntPtr jar);

		[DllImport("Soup", EntryPoint = "soup_cookie_jar_new")]
		public static extern IntPtr New();

		[DllImport("Soup", EntryPoint = "soup_cookie_jar_set_accept_policy")]
		public static extern void SetAcceptPolicy(IntPtr jar, Soup.CookieJarAcceptPolicy policy);

		/// <summary>
		/// Takes the cookie as header text rather than as a cookie handle.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_cookie_jar_set_cookie")]
		public static extern void SetCookie(IntPtr jar, GLib.Internal.UriHandle uri, GLib.Internal.NonNullableUtf8StringHandle cookie);

		[DllImport("Soup", EntryPoint = "soup_cookie_jar_set_cookie_with_first_party")]
		public static extern void SetCookieWithFirstParty(IntPtr jar, GLib.Internal.UriHandle uri, GLib.Internal.UriHandle firstParty, GLib.Internal.NonNullableUtf8StringHandle cookie);
	}
}
