/*
 * Binds the native cookie API and wraps cookie pointers in SafeHandles. Calls that create or copy
 * a cookie return CookieOwnedHandle, which frees the boxed value through the Cookie type on
 * release. Getters return unowned string and date handles that belong to the cookie. CookieHandle
 * is the shared parameter type, so owned and unowned handles can both be passed in, and equality
 * between handles compares pointers only.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class Cookie
	{
		[DllImport("Soup", EntryPoint = "soup_cookie_get_type")]
		public static extern UIntPtr GetGType();

		/// <summary>
		/// maxAge is a plain int passed unchanged to the native constructor, and the new cookie is
		/// owned by the returned handle.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_cookie_new")]
		public static extern Soup.Internal.CookieOwnedHandle New(GLib.Internal.NonNullableUtf8StringHandle name, GLib.Internal.NonNullableUtf8StringHandle value, GLib.Internal.NonNullableUtf8StringHandle domain, GLib.Internal.NonNullableUtf8StringHandle path, int maxAge);

		/// <summary>
		/// Takes the header text and an origin URI handle and returns the parsed cookie in an owned
		/// handle.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_cookie_parse")]
		public static extern Soup.Internal.CookieOwnedHandle Parse(GLib.Internal.NonNullableUtf8StringHandle header, GLib.Internal.UriHandle origin);

		[DllImport("Soup", EntryPoint = "soup_cookie_applies_to_uri")]
		public static extern bool AppliesToUri(Soup.Internal.CookieHandle cookie, GLib.Internal.UriHandle uri);

		/// <summary>
		/// The copy comes back in its own owned handle, independent of the handle passed in.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_cookie_copy")]
		public static extern Soup.Internal.CookieOwnedHandle Copy(Soup.Internal.CookieHandle cookie);

		[DllImport("Soup", EntryPoint = "soup_cookie_domain_matches")]
		public static extern bool DomainMatches(Soup.Internal.CookieHandle cookie, GLib.Internal.NonNullableUtf8StringHandle host);

		[DllImport("Soup", EntryPoint = "soup_cookie_equal")]
		public static extern bool Equal(Soup.Internal.CookieHandle cookie1, Soup.Internal.CookieHandle cookie2);

		[DllImport("Soup", EntryPoint = "soup_cookie_free")]
		public static extern void Free(Soup.Internal.CookieHandle cookie);

		/// <summary>
		/// Getters return unowned handles, so the string stays with the cookie and is not freed
		/// through the returned handle.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_cookie_get_domain")]
		public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetDomain(Soup.Internal.CookieHandle cookie);

		/// <summary>
		/// The expiry date is likewise borrowed from the cookie.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_cookie_get_expires")]
		public static extern GLib.Internal.DateTimeUnownedHandle GetExpires(Soup.Internal.CookieHandle cookie);

		[DllImport("Soup", EntryPoint = "soup_cookie_get_http_only")]
		public static extern bool GetHttpOnly(Soup.Internal.CookieHandle cookie);

		[DllImport("Soup", EntryPoint = "soup_cookie_get_name")]
		public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetName(Soup.Internal.CookieHandle cookie);

		[DllImport("Soup", EntryPoint = "soup_cookie_get_path")]
		public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetPath(Soup.Internal.CookieHandle cookie);

		[DllImport("Soup", EntryPoint = "soup_cookie_get_same_site_policy")]
		public static extern Soup.SameSitePolicy GetSameSitePolicy(Soup.Internal.CookieHandle cookie);

		[DllImport("Soup", EntryPoint = "soup_cookie_get_secure")]
		public static extern bool GetSecure(Soup.Internal.CookieHandle cookie);

		[DllImport("Soup", EntryPoint = "soup_cookie_get_value")]
		public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetValue(Soup.Internal.CookieHandle cookie);

		[DllImport("Soup", EntryPoint = "soup_cookie_set_domain")]
		public static extern void SetDomain(Soup.Internal.CookieHandle cookie, GLib.Internal.NonNullableUtf8StringHandle domain);

		[DllImport("Soup", EntryPoint = "soup_cookie_set_expires")]
		public static extern void SetExpires(Soup.Internal.CookieHandle cookie, GLib.Internal.DateTimeHandle expires);

		[DllImport("Soup", EntryPoint = "soup_cookie_set_http_only")]
		public static extern void SetHttpOnly(Soup.Internal.CookieHandle cookie, bool httpOnly);

		[DllImport("Soup", EntryPoint = "soup_cookie_set_max_age")]
		public static extern void SetMaxAge(Soup.Internal.CookieHandle cookie, int maxAge);

		[DllImport("Soup", EntryPoint = "soup_cookie_set_name")]
		public static extern void SetName(Soup.Internal.CookieHandle cookie, GLib.Internal.NonNullableUtf8StringHandle name);

		[DllImport("Soup", EntryPoint = "soup_cookie_set_path")]
		public static extern void SetPath(Soup.Internal.CookieHandle cookie, GLib.Internal.NonNullableUtf8StringHandle path);

		[DllImport("Soup", EntryPoint = "soup_cookie_set_same_site_policy")]
		public static extern void SetSameSitePolicy(Soup.Internal.CookieHandle cookie, Soup.SameSitePolicy policy);

		[DllImport("Soup", EntryPoint = "soup_cookie_set_secure")]
		public static extern void SetSecure(Soup.Internal.CookieHandle cookie, bool secure);

		[DllImport("Soup", EntryPoint = "soup_cookie_set_value")]
		public static extern void SetValue(Soup.Internal.CookieHandle cookie, GLib.Internal.NonNullableUtf8StringHandle value);

		/// <summary>
		/// Header strings are newly produced and come back in owned handles, unlike the getters
		/// above.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_cookie_to_cookie_header")]
		public static extern GLib.Internal.NonNullableUtf8StringOwnedHandle ToCookieHeader(Soup.Internal.CookieHandle cookie);

		[DllImport("Soup", EntryPoint = "soup_cookie_to_set_cookie_header")]
		public static extern GLib.Internal.NonNullableUtf8StringOwnedHandle ToSetCookieHeader(Soup.Internal.CookieHandle cookie);
	}

	/// <summary>
	/// Base for Cookie handles. IntPtr.Zero is invalid, and equality compares addresses only.
	/// </summary>
	public abstract class CookieHandle : SafeHandle, IEquatable<CookieHandle>
	{
		/// <summary>
		/// Zero is invalid, so SafeHandle skips release for a handle that never received a pointer.
		/// </summary>
		public override sealed bool IsInvalid => handle == IntPtr.Zero;

		protected CookieHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
		{
		}

		/// <summary>
		/// A copy that the receiving native call adopts.
		/// </summary>
		public CookieUnownedHandle UnownedCopy()
		{
			// BoxedCopy is keyed by the Cookie type id from GetGType. The returned handle does not
			// own the copy and will never free it.
			return new CookieUnownedHandle(GObject.Internal.Functions.BoxedCopy((GObject.Type) Cookie.GetGType(), handle));
		}

		/// <summary>
		/// Compares pointers only, so two distinct cookie pointers are unequal even when their
		/// fields match.
		/// </summary>
		public bool Equals(CookieHandle? other) => other is not null && handle.Equals(other.handle);

		public override bool Equals(object? obj) => obj is CookieHandle other && Equals(other);

		public override int GetHashCode() => handle.GetHashCode();
	}

	public class CookieUnownedHandle : CookieHandle
	{
		/// <summary>
		/// The P/Invoke marshaller creates return-value handles through this parameterless
		/// constructor and then stores the pointer itself.
		/// </summary>
		internal CookieUnownedHandle() : base(false)
		{
		}

		public CookieUnownedHandle(IntPtr ptr) : base(false)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// Never reached in normal use because ownsHandle is false; the throw flags any path that
		/// tries to free borrowed memory.
		/// </summary>
		protected override bool ReleaseHandle()
		{
			throw new Exception("UnownedHandle must not be freed");
		}
	}

	public class CookieOwnedHandle : CookieHandle
	{
		/// <summary>
		/// The marshaller uses this for returned owned cookies, such as those from New, Parse and
		/// Copy.
		/// </summary>
		internal CookieOwnedHandle() : base(true)
		{
		}

		/// <summary>
		/// Adopts ptr and frees it on release, so the caller must not free it too.
		/// </summary>
		public CookieOwnedHandle(IntPtr ptr) : base(true)
		{
			SetHandle(ptr);
		}

		/// <summary>
		/// Takes its own boxed copy rather than adopting ptr.
		/// </summary>
		public static CookieOwnedHandle FromUnowned(IntPtr ptr)
		{
			return new CookieOwnedHandle(GObject.Internal.Functions.BoxedCopy((GObject.Type) Cookie.GetGType(), ptr));
		}

		internal void SetMemoryPressure()
		{
		}

		protected override bool ReleaseHandle()
		{
			// Uses the boxed free of the Cookie type, the counterpart of BoxedCopy in FromUnowned.
			GObject.Internal.Functions.BoxedFree((GObject.Type) Cookie.GetGType(), handle);
			return true;
		}
	}
}
