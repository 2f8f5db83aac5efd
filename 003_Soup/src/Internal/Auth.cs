using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Soup.Internal
{
    /// <summary>
    /// <para>
    /// HTTP authentication information.
    /// </para>
    /// </summary>
    /// <remarks>
    /// <para>
    /// <see cref="Auth"/> is the abstract parent class for representing HTTP
    /// authentication credentials and information for a single authentication
    /// domain. When doing password-based authentication, the actual credentials
    /// are stored in authentication-scheme-specific subclasses (such as
    /// <c>SoupAuthBasic</c>).
    /// </para>
    /// </remarks>
    [UnsupportedOSPlatform("OSX")]
    [UnsupportedOSPlatform("Windows")]
    [SuppressMessage("Microsoft.Style", "IDE1006:Naming rule violation", Justification = "Stop complaining..")]
    public class Auth
    {
        /// <summary>
        /// Every entry point in this class takes the instance as a raw IntPtr. The managed owner of
        /// that pointer must stay reachable until the native call returns, because nothing in these
        /// declarations keeps it alive.
        /// </summary>
        [DllImport("Soup", EntryPoint = "soup_auth_get_type")]
        public static extern UIntPtr GetGType();

        /// <summary>
        /// Call this when the user provides authentication information for
        /// <paramref name="auth"/>.
        /// </summary>
        /// <param name="auth">
        /// A <see cref="Auth"/>
        /// </param>
        /// <param name="username">
        /// A <see cref="string"/>
        /// </param>
        /// <param name="password">
        /// A <see cref="string"/>
        /// </param>
        [DllImport("Soup", EntryPoint = "soup_auth_authenticate")]
        public static extern void Authenticate(IntPtr auth, /* char * */ GLib.Internal.NonNullableUtf8StringHandle username, /* char * */ GLib.Internal.NonNullableUtf8StringHandle password);

        /// <summary>
        /// Tests if <paramref name="auth"/> is able to authenticate.
        /// </summary>
        /// <param name="auth">
        /// A <see cref="Auth"/>
        /// </param>
        /// <returns>
        /// A <see cref="bool"/>
        /// </returns>
        [DllImport("Soup", EntryPoint = "soup_auth_can_authenticate")]
        public static extern bool CanAuthenticate(IntPtr auth);

        /// <summary>
        /// Cancels <paramref name="auth"/>.
        /// </summary>
        /// <param name="auth">
        /// A <see cref="Auth"/>
        /// </param>
        [DllImport("Soup", EntryPoint = "soup_auth_cancel")]
        public static extern void Cancel(IntPtr auth);

        /// <summary>
        /// Frees the list returned by <see cref="Auth.GetProtectionSpace"/>.
        /// </summary>
        /// <param name="auth">
        /// A <see cref="Auth"/>
        /// </param>
        /// <param name="space">
        /// A <see cref="GLib.Internal.SListHandle"/>
        /// </param>
        [DllImport("Soup", EntryPoint = "soup_auth_free_protection_space")]
        public static extern void FreeProtectionSpace(IntPtr auth, GLib.Internal.SListHandle space);

        /// <summary>
        /// <para>
        /// Returns the "authority" on to which <paramref name="auth"/> applies. This
        /// is a "host:port" combination.
        /// </para>
        /// </summary>
        /// <param name="auth">
        /// A <see cref="Auth"/>
        /// </param>
        /// <returns>
        /// A <see cref="GLib.Internal.NonNullableUtf8StringUnownedHandle"/>
        /// </returns>
        /// <remarks>
        /// <para>
        /// Returns the "authority" on to which <paramref name="auth"/> applies. This
        /// is a "host:port" combination.
        /// </para>
        /// </remarks>
        [DllImport("Soup", EntryPoint = "soup_auth_get_authority")]
        public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetAuthority(IntPtr auth);

        /// <summary>
        /// Gets the Authorization header that should be sent to the server in
        /// order to authenticate the request.
        /// </summary>
        /// <param name="auth">
        /// a <see cref="Auth"/>
        /// </param>
        /// <param name="msg">
        /// The message being sent
        /// </param>
        /// <returns>
        /// A <see cref="GLib.Internal.NonNullableUtf8StringOwnedHandle"/>
        /// </returns>
        [DllImport("Soup", EntryPoint = "soup_auth_get_authorization")]
        public static extern GLib.Internal.NonNullableUtf8StringOwnedHandle GetAuthorization(IntPtr auth, IntPtr msg);

        /// <summary>
        /// <para>
        /// Gets the "info" for <paramref name="auth"/>
        /// </para>
        /// </summary>
        /// <param name="auth">
        /// A <see cref="Auth"/>
        /// </param>
        /// <returns>
        /// A <see cref="GLib.Internal.NonNullableUtf8StringOwnedHandle"/>
        /// </returns>
        [DllImport("Soup", EntryPoint = "soup_auth_get_info")]
        public static extern GLib.Internal.NonNullableUtf8StringOwnedHandle GetInfo(IntPtr auth);

        /// <summary>
        /// Gets a list of protection spaces that this authentication is good for,
        /// given a source URI.
        /// </summary>
        /// <param name="auth">
        /// A <see cref="Auth"/>
        /// </param>
        /// <param name="sourceUri">
        /// A <see cref="GLib.Internal.UriHandle"/>
        /// </param>
        /// <returns>
        /// A <see cref="GLib.Internal.SListOwnedHandle"/>
        /// </returns>
        [DllImport("Soup", EntryPoint = "soup_auth_get_protection_space")]
        public static extern GLib.Internal.SListOwnedHandle GetProtectionSpace(IntPtr auth, GLib.Internal.UriHandle sourceUri);

        /// <summary>
        /// Gets <paramref name="auth"/>'s realm. Every auth has a realm (though it may be
        /// the empty string).
        /// </summary>
        /// <param name="auth">
        /// A <see cref="Auth"/>
        /// </param>
        /// <returns>
        /// A <see cref="GLib.Internal.NonNullableUtf8StringUnownedHandle"/>
        /// </returns>
        [DllImport("Soup", EntryPoint = "soup_auth_get_realm")]
        public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetRealm(IntPtr auth);

        /// <summary>
        /// Gets the authentication scheme name.
        /// </summary>
        /// <param name="auth">
        /// A <see cref="Auth"/>
        /// </param>
        /// <returns>
        /// A <see cref="GLib.Internal.NonNullableUtf8StringUnownedHandle"/>
        /// </returns>
        [DllImport("Soup", EntryPoint = "soup_auth_get_scheme_name")]
        public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetSchemeName(IntPtr auth);

        /// <summary>
        /// Tests whether <paramref name="auth"/> has been authenticated.
        /// </summary>
        /// <param name="auth">
        /// A <see cref="Auth"/>
        /// </param>
        /// <returns>
        /// A <see cref="bool"/>
        /// </returns>
        [DllImport("Soup", EntryPoint = "soup_auth_is_authenticated")]
        public static extern bool IsAuthenticated(IntPtr auth);

        /// <summary>
        /// Tests if <paramref name="auth"/> has been cancelled.
        /// </summary>
        /// <param name="auth">
        /// A <see cref="Auth"/>
        /// </param>
        /// <returns>
        /// A <see cref="bool"/>
        /// </returns>
        [DllImport("Soup", EntryPoint = "soup_auth_is_cancelled")]
        public static extern bool IsCancelled(IntPtr auth);

        /// <summary>
        /// Tests whether <paramref name="auth"/> is for a proxy server rather than a
        /// target server.
        /// </summary>
        /// <param name="auth">
        /// A <see cref="Auth"/>
        /// </param>
        /// <returns>
        /// A <see cref="bool"/>
        /// </returns>
        [DllImport("Soup", EntryPoint = "soup_auth_is_for_proxy")]
        public static extern bool IsForProxy(IntPtr auth);

        /// <summary>
        /// Tests whether <paramref name="auth"/> is ready to make a request for
        /// <paramref name="msg"/> with.
        /// </summary>
        /// <param name="auth">
        /// a <see cref="Auth"/>
        /// </param>
        /// <param name="msg">
        /// the message to check
        /// </param>
        /// <returns>
        /// A <see cref="bool"/>
        /// </returns>
        [DllImport("Soup", EntryPoint = "soup_auth_is_ready")]
        public static extern bool IsReady(IntPtr auth, IntPtr msg);

        /// <summary>
        /// Updates <paramref name="auth"/> with the information from the indicated header.
        /// </summary>
        /// <param name="auth">
        /// a <see cref="Auth"/>
        /// </param>
        /// <param name="msg">
        /// the <see cref="Message"/> containing the new header.
        /// </param>
        /// <param name="authHeader">
        /// <c>WWW-Authenticate</c> or
        /// <c>Proxy-Authenticate</c> or
        /// <c>Authentication-Info</c> header.
        /// </param>
        /// <returns>
        /// A <see cref="bool"/>
        /// </returns>
        [DllImport("Soup", EntryPoint = "soup_auth_update")]
        public static extern bool Update(IntPtr auth, IntPtr msg, /* char * */ GLib.Internal.NonNullableUtf8StringHandle authHeader);

        /// <summary>
        /// Creates a new <see cref="Auth"/> of type <paramref name="type"/> from the
        /// response given in <paramref name="msg"/>'s
        /// <c>WWW-Authenticate</c> or
        /// <c>Proxy-Authenticate</c> header.
        /// </summary>
        /// <param name="type">
        /// a subclass of <see cref="Auth"/>.
        /// </param>
        /// <param name="msg">
        /// the <see cref="Message"/> containing the response.
        /// </param>
        /// <param name="authHeader">
        /// <c>WWW-Authenticate</c> or
        /// <c>Proxy-Authenticate</c>.
        /// </param>
        /// <returns>
        /// a new <see cref="Auth"/>, or <see langword="null"/> if it could not be created.
        /// </returns>
        [DllImport("Soup", EntryPoint = "soup_auth_new")]
        public static extern IntPtr New(GObject.Type type, IntPtr msg, /* char * */ GLib.Internal.NonNullableUtf8StringHandle authHeader);
    }
}
