namespace Soup.Internal
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// <para>
	/// The callback that #SoupAuthDomainBasic and #SoupAuthDomainDigest use
	/// to know whether a given username/password is valid is of this form.
	/// </para>
	/// <para>
	/// Depending on the domain's authentication type, for #SoupAuthDomainBasic,
	/// you will need to authenticate them against the password supplied in the
	/// <parameter>password</parameter> parameter, while for #SoupAuthDomainDigest, you
	/// will authenticate against the digest of their username and password,
	/// as returned by soup_auth_domain_digest_encode_password().
	/// </para>
	/// <para>
	/// <parameter>domain</parameter>’ owning reference will be released after calling
	/// the function. If you need to save it for further processing you need to
	/// reference it.
	/// </para>
	/// </summary>
	/// <param name="domain">the #SoupAuthDomain</param>
	/// <param name="msg">the #SoupServerMessage being authenticated</param>
	/// <param name="username">the un-authenticated username provided by the client</param>
	/// <param name="userData">data passed to soup_auth_domain_basic_new() or soup_auth_domain_digest_new()</param>
	/// <returns>%TRUE if <parameter>username</parameter> is authenticated</returns>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool AuthDomainGenericAuthCallback(IntPtr domain, IntPtr msg, GLib.Internal.NonNullableUtf8StringHandle username, IntPtr userData);

	/// <summary>The callback that #SoupAuthDomainBasic and #SoupAuthDomainDigest use
	/// to know whether a given username/password is valid is of this form.
	/// Depending on the domain's authentication type, for
	/// #SoupAuthDomainBasic, you will need to authenticate them against the
	/// password supplied in the <parameter>password</parameter> parameter, while for
	/// #SoupAuthDomainDigest, you will authenticate against the digest of
	/// their username and password, as returned by
	/// soup_auth_domain_digest_encode_password().
	/// <parameter>domain</parameter>’ owning reference will be released after calling
	/// the function. If you need to save it for further processing you need to
	/// reference it.</summary>
	/// <param name="domain">the #SoupAuthDomain</param>
	/// <param name="msg">the #SoupServerMessage being authenticated</param>
	/// <param name="username">the un-authenticated username provided by the client</param>
	/// <returns>%TRUE if <parameter>username</parameter> is authenticated</returns>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class AuthDomainGenericAuthCallbackCallHandler
	{
		/// <summary>
		/// The managed check; it receives wrapped domain and message objects and the username as a
		/// string.
		/// </summary>
		private Soup.AuthDomainGenericAuthCallback managedCallback;

		/// <summary>
		/// The Cdecl delegate given to native code. Its bool result is marshalled as a 4-byte BOOL,
		/// matching gboolean.
		/// </summary>
		public AuthDomainGenericAuthCallback NativeCallback;

		public AuthDomainGenericAuthCallbackCallHandler(Soup.AuthDomainGenericAuthCallback managed)
		{
			managedCallback = managed;
			// Takes no GCHandle. Whoever creates this handler keeps it alive until native code
			// stops calling NativeCallback.
			NativeCallback = (IntPtr domain, IntPtr msg, GLib.Internal.NonNullableUtf8StringHandle username, IntPtr userData) =>
               {
                   try
                   {
                       Soup.AuthDomain domainOwnedManaged = (Soup.AuthDomain) GObject.Internal.InstanceWrapper.WrapHandle<Soup.AuthDomain>(domain, false);
                       Soup.ServerMessage msgOwnedManaged = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage>(msg, false);
                       // The native username handle is converted once, before the user callback
                       // runs.
                       string usernameManaged = username.ConvertToString();
                       bool raw_ret = managedCallback(domainOwnedManaged, msgOwnedManaged, usernameManaged);
                       // Passed through unchanged. true becomes 1 and false becomes 0 at the
                       // native boundary.
                       bool raw_ret_ = raw_ret;
                       return raw_ret_;
                   }
                   catch(Exception e)
                   {
                       // Raised on the GLib hook first; the rethrow then keeps the exception
                       // propagating out of the callback.
                       GLib.UnhandledException.Raise(e);
                       throw;
                   }
               };
		}
	}

	/// <summary>The callback that #SoupAuthDomainBasic and #SoupAuthDomainDigest use
	/// to know whether a given username/password is valid is of this form.
	/// Depending on the domain's authentication type, for
	/// #SoupAuthDomainBasic, you will need to authenticate them against the
	/// password supplied in the <parameter>password</parameter> parameter, while for
	/// #SoupAuthDomainDigest, you will authenticate against the digest of
	/// their username and password, as returned by
	/// soup_auth_domain_digest_encode_password().
	/// <parameter>domain</parameter>’ owning reference will be released after calling
	/// the function. If you need to save it for further processing you need to
	/// reference it.</summary>
	/// <param name="domain">the #SoupAuthDomain</param>
	/// <param name="msg">the #SoupServerMessage being authenticated</param>
	/// <param name="username">the un-authenticated username provided by the client</param>
	/// <returns>%TRUE if <parameter>username</parameter> is authenticated</returns>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class AuthDomainGenericAuthCallbackForeverHandler
	{
		private Soup.AuthDomainGenericAuthCallback managedCallback;

		private GCHandle gch;

		public AuthDomainGenericAuthCallback NativeCallback;

		public AuthDomainGenericAuthCallbackForeverHandler(Soup.AuthDomainGenericAuthCallback managed)
		{
			managedCallback = managed;
			// Never freed in this class. The handler, and with it NativeCallback, stays rooted for
			// the life of the process.
			gch = GCHandle.Alloc(this);
			NativeCallback = (IntPtr domain, IntPtr msg, GLib.Internal.NonNullableUtf8StringHandle username, IntPtr userData) =>
               {
                   try
                   {
                       Soup.AuthDomain domainOwnedManaged = (Soup.AuthDomain) GObject.Internal.InstanceWrapper.WrapHandle<Soup.AuthDomain>(domain, false);
                       Soup.ServerMessage msgOwnedManaged = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage>(msg, false);
                       // Same conversion as the call-scoped handler. Only the lifetime differs.
                       string usernameManaged = username.ConvertToString();
                       bool raw_ret = managedCallback(domainOwnedManaged, msgOwnedManaged, usernameManaged);
                       bool raw_ret_ = raw_ret;
                       return raw_ret_;
                   }
                   catch(Exception e)
                   {
                       // Reported through GLib.UnhandledException, then rethrown.
                       GLib.UnhandledException.Raise(e);
                       throw;
                   }
               };
		}
	}

	/// <summary>The callback that #SoupAuthDomainBasic and #SoupAuthDomainDigest use
	/// to know whether a given username/password is valid is of this form.
	/// Depending on the domain's authentication type, for
	/// #SoupAuthDomainBasic, you will need to authenticate them against the
	/// password supplied in the <parameter>password</parameter> parameter, while for
	/// #SoupAuthDomainDigest, you will authenticate against the digest of
	/// their username and password, as returned by
	/// soup_auth_domain_digest_encode_password().
	/// <parameter>domain</parameter>’ owning reference will be released after calling
	/// the function. If you need to save it for further processing you need to
	/// reference it.</summary>
	/// <param name="domain">the #SoupAuthDomain</param>
	/// <param name="msg">the #SoupServerMessage being authenticated</param>
	/// <param name="username">the un-authenticated username provided by the client</param>
	/// <returns>%TRUE if <parameter>username</parameter> is authenticated</returns>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class AuthDomainGenericAuthCallbackAsyncHandler
	{
		private Soup.AuthDomainGenericAuthCallback managedCallback;

		private GCHandle gch;

		public AuthDomainGenericAuthCallback NativeCallback;

		public AuthDomainGenericAuthCallbackAsyncHandler(Soup.AuthDomainGenericAuthCallback managed)
		{
			managedCallback = managed;
			// This handle keeps the handler alive until one call has finished.
			gch = GCHandle.Alloc(this);
			NativeCallback = (IntPtr domain, IntPtr msg, GLib.Internal.NonNullableUtf8StringHandle username, IntPtr userData) =>
               {
                   try
                   {
                       Soup.AuthDomain domainOwnedManaged = (Soup.AuthDomain) GObject.Internal.InstanceWrapper.WrapHandle<Soup.AuthDomain>(domain, false);
                       Soup.ServerMessage msgOwnedManaged = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage>(msg, false);
                       string usernameManaged = username.ConvertToString();
                       bool raw_ret = managedCallback(domainOwnedManaged, msgOwnedManaged, usernameManaged);
                       bool raw_ret_ = raw_ret;
                       // Freed after the managed result is in hand and before returning; only
                       // locals are used after this. Native code must treat the callback as
                       // one-shot. When the managed callback throws, this line is not reached and
                       // the handle stays allocated.
                       gch.Free();
                       return raw_ret_;
                   }
                   catch(Exception e)
                   {
                       // Reported through GLib.UnhandledException, then rethrown unchanged.
                       GLib.UnhandledException.Raise(e);
                       throw;
                   }
               };
		}
	}
}
