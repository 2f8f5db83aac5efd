/*
 * Declares raw P/Invoke bindings to the native WebKit cookie manager, which is passed as a bare
 * pointer. Most operations follow the GIO async pattern. A start call takes a cancellable pointer,
 * a callback and user data. The matching Finish call receives the manager and the result passed to
 * that callback, returns the outcome, and reports failure through an error handle. SetAcceptPolicy
 * and SetPersistentStorage are the synchronous calls. Version attributes give the native version
 * each entry needs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
#nullable enable
namespace WebKit.Internal {
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class CookieManager {
		[DllImport("WebKit", EntryPoint = "webkit_cookie_manager_get_type")]
		public static extern nuint GetGType();

		[DllImport("WebKit", EntryPoint = "webkit_cookie_manager_add_cookie")]
		[Version("2.20")]
		public static extern void AddCookie(IntPtr cookieManager, Soup.Internal.CookieHandle cookie, IntPtr cancellable, Gio.Internal.AsyncReadyCallback callback, IntPtr userData);

		[DllImport("WebKit", EntryPoint = "webkit_cookie_manager_add_cookie_finish")]
		[Version("2.20")]
		public static extern bool AddCookieFinish(IntPtr cookieManager, IntPtr result, out GLib.Internal.ErrorOwnedHandle error);

		[DllImport("WebKit", EntryPoint = "webkit_cookie_manager_delete_cookie")]
		[Version("2.20")]
		public static extern void DeleteCookie(IntPtr cookieManager, Soup.Internal.CookieHandle cookie, IntPtr cancellable, Gio.Internal.AsyncReadyCallback callback, IntPtr userData);

		[DllImport("WebKit", EntryPoint = "webkit_cookie_manager_delete_cookie_finish")]
		[Version("2.20")]
		public static extern bool DeleteCookieFinish(IntPtr cookieManager, IntPtr result, out GLib.Internal.ErrorOwnedHandle error);

		[DllImport("WebKit", EntryPoint = "webkit_cookie_manager_get_accept_policy")]
		public static extern void GetAcceptPolicy(IntPtr cookieManager, IntPtr cancellable, Gio.Internal.AsyncReadyCallback callback, IntPtr userData);

		[DllImport("WebKit", EntryPoint = "webkit_cookie_manager_get_accept_policy_finish")]
		public static extern WebKit.CookieAcceptPolicy GetAcceptPolicyFinish(IntPtr cookieManager, IntPtr result, out GLib.Internal.ErrorOwnedHandle error);

		[DllImport("WebKit", EntryPoint = "webkit_cookie_manager_get_all_cookies")]
		[Version("2.42")]
		public static extern void GetAllCookies(IntPtr cookieManager, IntPtr cancellable, Gio.Internal.AsyncReadyCallback callback, IntPtr userData);

		[DllImport("WebKit", EntryPoint = "webkit_cookie_manager_get_all_cookies_finish")]
		[Version("2.42")]
		public static extern GLib.Internal.ListOwnedHandle GetAllCookiesFinish(IntPtr cookieManager, IntPtr result, out GLib.Internal.ErrorOwnedHandle error);

		[DllImport("WebKit", EntryPoint = "webkit_cookie_manager_get_cookies")]
		[Version("2.20")]
		public static extern void GetCookies(IntPtr cookieManager, GLib.Internal.NonNullableUtf8StringHandle uri, IntPtr cancellable, Gio.Internal.AsyncReadyCallback callback, IntPtr userData);

		[DllImport("WebKit", EntryPoint = "webkit_cookie_manager_get_cookies_finish")]
		[Version("2.20")]
		public static extern GLib.Internal.ListOwnedHandle GetCookiesFinish(IntPtr cookieManager, IntPtr result, out GLib.Internal.ErrorOwnedHandle error);

		[DllImport("WebKit", EntryPoint = "webkit_cookie_manager_replace_cookies")]
		[Version("2.42")]
		public static extern void ReplaceCookies(IntPtr cookieManager, GLib.Internal.ListHandle cookies, IntPtr cancellable, Gio.Internal.AsyncReadyCallback callback, IntPtr userData);

		[DllImport("WebKit", EntryPoint = "webkit_cookie_manager_replace_cookies_finish")]
		[Version("2.42")]
		public static extern bool ReplaceCookiesFinish(IntPtr cookieManager, IntPtr result, out GLib.Internal.ErrorOwnedHandle error);

		[DllImport("WebKit", EntryPoint = "webkit_cookie_manager_set_accept_policy")]
		public static extern void SetAcceptPolicy(IntPtr cookieManager, WebKit.CookieAcceptPolicy policy);

		[DllImport("WebKit", EntryPoint = "webkit_cookie_manager_set_persistent_storage")]
		public static extern void SetPersistentStorage(IntPtr cookieManager, GLib.Internal.NonNullableUtf8StringHandle filename, WebKit.CookiePersistentStorage storage);
	}
}
