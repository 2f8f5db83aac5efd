using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;


namespace Soup.Internal  {

	/// <summary>
	/// <para>
	/// An authentication domain
	/// </para>
	/// </summary>
	/// <remarks>
	/// <para>
	/// An authentication domain (essentially, the part of a server that
	/// requires authentication) for a <see cref="Soup.Server"/>.
	/// </para>
	/// <para>
	/// Subclasses <c>SoupAuthDomainBasic</c> and <c>SoupAuthDomainDigest</c>
	/// handle authenticating against the two different types of authentication
	/// that HTTP supports.
	/// </para>
	/// </remarks>
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	[SuppressMessage("Microsoft.Style", "IDE1006:Naming rule violation", Justification="Stop complaining..")]
	public class AuthDomain
	{
		/// <summary>
		/// Domain and message are passed as raw pointers, so their managed owners must stay
		/// reachable until each call returns.
		/// </summary>
		[DllImport("Soup", EntryPoint="soup_auth_domain_get_type")]
		public static extern UIntPtr GetGType();

		/// <summary>
		/// <para>
		/// Checks whether <paramref name="domain"/> accepts <paramref name="msg"/>.
		/// </para>
		/// </summary>
		/// <param name="domain">
		/// A <see cref="AuthDomain"/>
		/// </param>
		/// <param name="msg">
		/// A <see cref="IntPtr"/>
		/// </param>
		/// <returns>
		/// A <see cref="GLib.Internal.NullableUtf8StringOwnedHandle"/>
		/// </returns>
		[DllImport("Soup", EntryPoint="soup_auth_domain_accepts")]
		public static extern GLib.Internal.NullableUtf8StringOwnedHandle Accepts(IntPtr domain, IntPtr msg);

		/// <summary>
		/// <para>
		/// Adds <paramref name="path"/> to <paramref name="domain"/>'s list of realm paths.
		/// </para>
		/// </summary>
		/// <param name="domain">
		/// A <see cref="AuthDomain"/>
		/// </param>
		/// <param name="path">
		/// A <see cref="string"/>
		/// </param>
		/// <remarks>
		/// <para>
		/// A path is a bare string like
		/// <c>/mypath</c>.
		/// </para>
		/// </remarks>
		[DllImport("Soup", EntryPoint="soup_auth_domain_add_path")]
		public static extern void AddPath(IntPtr domain, /* char * */ GLib.Internal.NonNullableUtf8StringHandle path);

		/// <summary>
		/// Adds a WWW-Authenticate auth challenge to <paramref name="msg"/>. If <paramref name="msg"/> already
		/// contains a WWW-Authenticate header, the new challenge will be appended
		/// to the end of that header.
		/// </summary>
		/// <param name="domain">
		/// A <see cref="AuthDomain"/>
		/// </param>
		/// <param name="msg">
		/// A <see cref="IntPtr"/>
		/// </param>
		[DllImport("Soup", EntryPoint="soup_auth_domain_challenge")]
		public static extern void Challenge(IntPtr domain, IntPtr msg);

		/// <summary>
		/// <para>
		/// Checks <paramref name="username"/> and <paramref name="password"/> against the data <paramref name="domain"/> has for the
		/// realm that <paramref name="msg"/>'s Request-URI is in.
		/// </para>
		/// </summary>
		/// <param name="domain">
		/// A <see cref="AuthDomain"/>
		/// </param>
		/// <param name="msg">
		/// A <see cref="IntPtr"/>
		/// </param>
		/// <param name="username">
		/// A <see cref="string"/>
		/// </param>
		/// <param name="password">
		/// A <see cref="string"/>
		/// </param>
		/// <returns>
		/// A <see cref="bool"/>
		/// </returns>
		[DllImport("Soup", EntryPoint="soup_auth_domain_check_password")]
		public static extern bool CheckPassword(IntPtr domain, IntPtr msg, /* char * */ GLib.Internal.NonNullableUtf8StringHandle username, /* char * */ GLib.Internal.NonNullableUtf8StringHandle password);

		/// <summary>
		/// <para>
		/// Checks if <paramref name="domain"/> covers the authentication for <paramref name="msg"/>.
		/// </para>
		/// </summary>
		/// <param name="domain">
		/// A <see cref="AuthDomain"/>
		/// </param>
		/// <param name="msg">
		/// A <see cref="IntPtr"/>
		/// </param>
		/// <returns>
		/// A <see cref="bool"/>
		/// </returns>
		[DllImport("Soup", EntryPoint="soup_auth_domain_covers")]
		public static extern bool Covers(IntPtr domain, IntPtr msg);

		/// <summary>
		/// <para>
		/// Return the realm name for <paramref name="domain"/>
		/// </para>
		/// </summary>
		/// <param name="domain">
		/// A <see cref="AuthDomain"/>
		/// </param>
		/// <returns>
		/// A <see cref="GLib.Internal.NonNullableUtf8StringUnownedHandle"/>
		/// </returns>
		[DllImport("Soup", EntryPoint="soup_auth_domain_get_realm")]
		public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetRealm(IntPtr domain);

		/// <summary>
		/// <para>
		/// Removes <paramref name="path"/> from <paramref name="domain"/>'s list of realm paths.
		/// </para>
		/// </summary>
		/// <param name="domain">
		/// A <see cref="AuthDomain"/>
		/// </param>
		/// <param name="path">
		/// A <see cref="string"/>
		/// </param>
		/// <remarks>
		/// <para>
		/// This is the inverse of <see cref="AuthDomain.AddPath"/>; see that function for
		/// more details.
		/// </para>
		/// </remarks>
		[DllImport("Soup", EntryPoint="soup_auth_domain_remove_path")]
		public static extern void RemovePath(IntPtr domain, /* char * */ GLib.Internal.NonNullableUtf8StringHandle path);

		/// <summary>
		/// <para>
		/// Sets a filter on <paramref name="domain"/>, which determines whether a given
		/// incoming request requires authentication or not.
		/// </para>
		/// </summary>
		/// <param name="domain">
		/// A <see cref="AuthDomain"/>
		/// </param>
		/// <param name="filter">
		/// the filter to use
		/// </param>
		/// <param name="filterData">
		/// data to pass to <paramref name="filter"/>
		/// </param>
		/// <param name="dnotify">
		/// #GDestroyNotify to call when it is done with <paramref name="filterData"/>.
		/// </param>
		[DllImport("Soup", EntryPoint="soup_auth_domain_set_filter")]
		public static extern void SetFilter(IntPtr domain, AuthDomainFilter filter, IntPtr filterData, GLib.Internal.DestroyNotify dnotify);

		/// <summary>
		/// <para>
		/// Sets an authentication callback on <paramref name="domain"/>, for use with auth
		/// domain subclasses that don't know in advance how to check an
		/// authentication request.
		/// </para>
		/// </summary>
		/// <param name="domain">
		/// A <see cref="AuthDomain"/>
		/// </param>
		/// <param name="authCallback">
		/// the generic authentication callback
		/// </param>
		/// <param name="authData">
		/// data to pass to <paramref name="authCallback"/>
		/// </param>
		/// <param name="dnotify">
		/// #GDestroyNotify to call when it is done with <paramref name="authData"/>.
		/// </param>
		[DllImport("Soup", EntryPoint="soup_auth_domain_set_generic_auth_callback")]
		public static extern void SetGenericAuthCallback(IntPtr domain, AuthDomainGenericAuthCallback authCallback, IntPtr authData, GLib.Internal.DestroyNotify dnotify);
	}
}
