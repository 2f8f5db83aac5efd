namespace Soup.Internal
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// <para>
	/// If you provide an 'authenticate' callback when calling
	/// soup_auth_domain_digest_set_auth_callback(), it will be used to get the
	/// "right" password for a given user. (You may supply a
	/// meaningless value for the password parameter for many other
	/// #SoupAuthDomain subclasses, but not for #SoupAuthDomainDigest.)
	/// </para>
	/// <para>
	/// The parameters for the callback are the same as those for
	/// #SoupAuthDomainBasicAuthCallback, but the return value means
	/// slightly different things.
	/// </para>
	/// </summary>
	/// <param name="domain">the #SoupAuthDomain</param>
	/// <param name="msg">the #SoupServerMessage being authenticated</param>
	/// <param name="username">the un-authenticated username provided by the client</param>
	/// <param name="userData">data passed to <function>soup_auth_domain_digest_set_auth_callback()</function></param>
	/// <returns>
	/// the correct encoded password for <parameter>username</parameter> on
	/// <parameter>domain</parameter>. You must use soup_auth_domain_digest_encode_password() to
	/// generate this value. You must free the return value when you are
	/// done with it.
	/// </returns>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr AuthDomainDigestAuthCallback(IntPtr domain, IntPtr msg, GLib.Internal.NonNullableUtf8StringHandle username, IntPtr userData);

	/// <summary>If you provide an 'authenticate' callback when calling
	/// soup_auth_domain_digest_set_auth_callback(), it will be used to get the
	/// "right" password for a given user. (You may supply a
	/// meaningless value for the password parameter for many other
	/// #SoupAuthDomain subclasses, but not for #SoupAuthDomainDigest.)
	/// The parameters for the callback are the same as those for
	/// #SoupAuthDomainBasicAuthCallback, but the return value means
	/// slightly different things.</summary>
	/// <param name="domain">the #SoupAuthDomain</param>
	/// <param name="msg">the #SoupServerMessage being authenticated</param>
	/// <param name="username">the un-authenticated username provided by the client</param>
	/// <returns>
	/// the correct encoded password for <parameter>username</parameter> on
	/// <parameter>domain</parameter>. You must use soup_auth_domain_digest_encode_password() to
	/// generate this value. You must free the return value when you are
	/// done with it.
	/// </returns>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class AuthDomainDigestAuthCallbackCallHandler
	{
		/// <summary>
		/// The user delegate, invoked with managed wrappers instead of raw pointers.
		/// </summary>
		private Soup.AuthDomainDigestAuthCallback managedCallback;

		/// <summary>
		/// Hand this delegate, not managedCallback, to native code; its signature matches the Cdecl
		/// native callback.
		/// </summary>
		public AuthDomainDigestAuthCallback NativeCallback;

		public AuthDomainDigestAuthCallbackCallHandler(Soup.AuthDomainDigestAuthCallback managed)
		{
			managedCallback = managed;
			// No GCHandle is taken here. The caller must keep this handler referenced for as long
			// as native code may call NativeCallback, or the delegate can be collected.
			NativeCallback = (IntPtr domain, IntPtr msg, GLib.Internal.NonNullableUtf8StringHandle username, IntPtr userData) =>
               {
                   try
                   {
                       Soup.AuthDomain domainOwnedManaged = (Soup.AuthDomain) GObject.Internal.InstanceWrapper.WrapHandle<Soup.AuthDomain>(domain, false);
                       Soup.ServerMessage msgOwnedManaged = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage>(msg, false);
                       string usernameManaged = username.ConvertToString();
                       string raw_ret = managedCallback(domainOwnedManaged, msgOwnedManaged, usernameManaged);
                       // The delegate returns IntPtr, not string, so the UTF-8 copy goes out as
                       // is. Under the return contract above, the native caller owns that string
                       // and frees it.
                       IntPtr raw_ret_ = GLib.Internal.StringHelper.StringToPtrUtf8(raw_ret);
                       return raw_ret_;
                   }
                   catch(Exception e)
                   {
                       // The error is reported through GLib.UnhandledException first, then
                       // rethrown so it still leaves the callback.
                       GLib.UnhandledException.Raise(e);
                       throw;
                   }
               };
		}
	}

	/// <summary>If you provide an 'authenticate' callback when calling
	/// soup_auth_domain_digest_set_auth_callback(), it will be used to get the
	/// "right" password for a given user. (You may supply a
	/// meaningless value for the password parameter for many other
	/// #SoupAuthDomain subclasses, but not for #SoupAuthDomainDigest.)
	/// The parameters for the callback are the same as those for
	/// #SoupAuthDomainBasicAuthCallback, but the return value means
	/// slightly different things.</summary>
	/// <param name="domain">the #SoupAuthDomain</param>
	/// <param name="msg">the #SoupServerMessage being authenticated</param>
	/// <param name="username">the un-authenticated username provided by the client</param>
	/// <returns>
	/// the correct encoded password for <parameter>username</parameter> on
	/// <parameter>domain</parameter>. You must use soup_auth_domain_digest_encode_password() to
	/// generate this value. You must free the return value when you are
	/// done with it.
	/// </returns>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class AuthDomainDigestAuthCallbackForeverHandler
	{
		private Soup.AuthDomainDigestAuthCallback managedCallback;

		private GCHandle gch;

		public AuthDomainDigestAuthCallback NativeCallback;

		public AuthDomainDigestAuthCallbackForeverHandler(Soup.AuthDomainDigestAuthCallback managed)
		{
			managedCallback = managed;
			// Allocated here and never freed, so this handler and its NativeCallback stay
			// reachable for the life of the process. Native code may then call it at any time.
			gch = GCHandle.Alloc(this);
			NativeCallback = (IntPtr domain, IntPtr msg, GLib.Internal.NonNullableUtf8StringHandle username, IntPtr userData) =>
               {
                   try
                   {
                       Soup.AuthDomain domainOwnedManaged = (Soup.AuthDomain) GObject.Internal.InstanceWrapper.WrapHandle<Soup.AuthDomain>(domain, false);
                       Soup.ServerMessage msgOwnedManaged = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage>(msg, false);
                       string usernameManaged = username.ConvertToString();
                       string raw_ret = managedCallback(domainOwnedManaged, msgOwnedManaged, usernameManaged);
                       IntPtr raw_ret_ = GLib.Internal.StringHelper.StringToPtrUtf8(raw_ret);
                       return raw_ret_;
                   }
                   catch(Exception e)
                   {
                       GLib.UnhandledException.Raise(e);
                       throw;
                   }
               };
		}
	}

	/// <summary>If you provide an 'authenticate' callback when calling
	/// soup_auth_domain_digest_set_auth_callback(), it will be used to get the
	/// "right" password for a given user. (You may supply a
	/// meaningless value for the password parameter for many other
	/// #SoupAuthDomain subclasses, but not for #SoupAuthDomainDigest.)
	/// The parameters for the callback are the same as those for
	/// #SoupAuthDomainBasicAuthCallback, but the return value means
	/// slightly different things.</summary>
	/// <param name="domain">the #SoupAuthDomain</param>
	/// <param name="msg">the #SoupServerMessage being authenticated</param>
	/// <param name="username">the un-authenticated username provided by the client</param>
	/// <returns>
	/// the correct encoded password for <parameter>username</parameter> on
	/// <parameter>domain</parameter>. You must use soup_auth_domain_digest_encode_password() to
	/// generate this value. You must free the return value when you are
	/// done with it.
	/// </returns>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class AuthDomainDigestAuthCallbackAsyncHandler
	{
		private Soup.AuthDomainDigestAuthCallback managedCallback;

		private GCHandle gch;

		public AuthDomainDigestAuthCallback NativeCallback;

		public AuthDomainDigestAuthCallbackAsyncHandler(Soup.AuthDomainDigestAuthCallback managed)
		{
			managedCallback = managed;
			// This GCHandle keeps the handler alive until the first call finishes.
			gch = GCHandle.Alloc(this);
			NativeCallback = (IntPtr domain, IntPtr msg, GLib.Internal.NonNullableUtf8StringHandle username, IntPtr userData) =>
               {
                   try
                   {
                       Soup.AuthDomain domainOwnedManaged = (Soup.AuthDomain) GObject.Internal.InstanceWrapper.WrapHandle<Soup.AuthDomain>(domain, false);
                       Soup.ServerMessage msgOwnedManaged = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage>(msg, false);
                       string usernameManaged = username.ConvertToString();
                       string raw_ret = managedCallback(domainOwnedManaged, msgOwnedManaged, usernameManaged);
                       // Freed once the managed callback returns; only locals are used after this.
                       // A second native call cannot rely on this handle any more. If the managed
                       // callback throws, this line is skipped and the handle stays allocated.
                       gch.Free();
                       IntPtr raw_ret_ = GLib.Internal.StringHelper.StringToPtrUtf8(raw_ret);
                       return raw_ret_;
                   }
                   catch(Exception e)
                   {
                       GLib.UnhandledException.Raise(e);
                       throw;
                   }
               };
		}
	}

	/// <summary>If you provide an 'authenticate' callback when calling
	/// soup_auth_domain_digest_set_auth_callback(), it will be used to get the
	/// "right" password for a given user. (You may supply a
	/// meaningless value for the password parameter for many other
	/// #SoupAuthDomain subclasses, but not for #SoupAuthDomainDigest.)
	/// The parameters for the callback are the same as those for
	/// #SoupAuthDomainBasicAuthCallback, but the return value means
	/// slightly different things.</summary>
	/// <param name="domain">the #SoupAuthDomain</param>
	/// <param name="msg">the #SoupServerMessage being authenticated</param>
	/// <param name="username">the un-authenticated username provided by the client</param>
	/// <returns>
	/// the correct encoded password for <parameter>username</parameter> on
	/// <parameter>domain</parameter>. You must use soup_auth_domain_digest_encode_password() to
	/// generate this value. You must free the return value when you are
	/// done with it.
	/// </returns>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class AuthDomainDigestAuthCallbackNotifiedHandler
	{
		public AuthDomainDigestAuthCallback NativeCallback;

		/// <summary>
		/// Kept in a field so the destroy delegate stays referenced as long as the handler and
		/// native code can still call it.
		/// </summary>
		public GLib.Internal.DestroyNotify DestroyNotify;

		private Soup.AuthDomainDigestAuthCallback managedCallback;

		private GCHandle gch;

		public AuthDomainDigestAuthCallbackNotifiedHandler(Soup.AuthDomainDigestAuthCallback managed)
		{
			// Set before the null check and cleared with NativeCallback. A null managed callback
			// therefore gives a null pair and allocates no GCHandle.
			DestroyNotify = DestroyCallback;
			managedCallback = managed;
			if(managedCallback == null)
			{
				NativeCallback = null;
				DestroyNotify = null;
				return;
			}
			// Held until native code calls DestroyNotify, which frees it.
			gch = GCHandle.Alloc(this);
			NativeCallback = (IntPtr domain, IntPtr msg, GLib.Internal.NonNullableUtf8StringHandle username, IntPtr userData) =>
               {
                   try
                   {
                       Soup.AuthDomain domainOwnedManaged = (Soup.AuthDomain) GObject.Internal.InstanceWrapper.WrapHandle<Soup.AuthDomain>(domain, false);
                       Soup.ServerMessage msgOwnedManaged = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage>(msg, false);
                       string usernameManaged = username.ConvertToString();
                       string raw_ret = managedCallback(domainOwnedManaged, msgOwnedManaged, usernameManaged);
                       IntPtr raw_ret_ = GLib.Internal.StringHelper.StringToPtrUtf8(raw_ret);
                       return raw_ret_;
                   }
                   catch(Exception e)
                   {
                       GLib.UnhandledException.Raise(e);
                       throw;
                   }
               };
		}

		private void DestroyCallback(IntPtr userData)
		{
			// Must run at most once. GCHandle.Free on a handle that is already freed throws
			// InvalidOperationException.
			gch.Free();
		}
	}
}
