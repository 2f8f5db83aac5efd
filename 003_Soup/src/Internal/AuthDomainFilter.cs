namespace Soup.Internal
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// An authentication filter for #SoupAuthDomain<!-- -->s. This is what
	/// you will specify as the filter argument to
	/// soup_auth_domain_basic_new() or soup_auth_domain_digest_new(). It
	/// takes a message and that determines whether authentication is
	/// required for the request or not.
	/// </summary>
	/// <param name="domain">the #SoupAuthDomain</param>
	/// <param name="msg">the #SoupServerMessage being authenticated</param>
	/// <param name="userData">data passed to soup_auth_domain_basic_new() or soup_auth_domain_digest_new()</param>
	/// <returns>%TRUE if <function>SoupAuthDomain</function> should challenge for
	/// authentication for a message to this path on this server.</returns>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool AuthDomainFilter(IntPtr domain, IntPtr msg, IntPtr userData);

	/// <summary>An authentication filter for #SoupAuthDomain<!-- -->s. This is what
	/// you will specify as the filter argument to
	/// soup_auth_domain_basic_new() or soup_auth_domain_digest_new(). It
	/// takes a message and that determines whether authentication is
	/// required for the request or not.</summary>
	/// <param name="domain">the #SoupAuthDomain</param>
	/// <param name="msg">the #SoupServerMessage being authenticated</param>
	/// <returns>%TRUE if <function>SoupAuthDomain</function> should challenge for
	/// authentication for a message to this path on this server.</returns>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class AuthDomainFilterCallHandler
	{
		private Soup.AuthDomainFilter managedCallback;

		/// <summary>
		/// The native-facing delegate; pass this one to soup_auth_domain_basic_new or
		/// soup_auth_domain_digest_new.
		/// </summary>
		public AuthDomainFilter NativeCallback;

		public AuthDomainFilterCallHandler(Soup.AuthDomainFilter managed)
		{
			managedCallback = managed;
			// No GCHandle is taken. The handler must be kept referenced by the caller while native
			// code holds this pointer.
			NativeCallback = (IntPtr domain, IntPtr msg, IntPtr userData) =>
               {
                   try
                   {
                       Soup.AuthDomain domainOwnedManaged = (Soup.AuthDomain) GObject.Internal.InstanceWrapper.WrapHandle<Soup.AuthDomain>(domain, false);
                       Soup.ServerMessage msgOwnedManaged = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage>(msg, false);
                       // By default, bool is marshalled as a 4-byte BOOL, which matches gboolean's
                       // int width: true becomes 1 and false becomes 0.
                       bool raw_ret = managedCallback(domainOwnedManaged, msgOwnedManaged);
                       bool raw_ret_ = raw_ret;
                       return raw_ret_;
                   }
                   catch(Exception e)
                   {
                       // Rethrown after being reported, so the native caller never gets a value
                       // from a failed filter.
                       GLib.UnhandledException.Raise(e);
                       throw;
                   }
               };
		}
	}

	/// <summary>An authentication filter for #SoupAuthDomain<!-- -->s. This is what
	/// you will specify as the filter argument to
	/// soup_auth_domain_basic_new() or soup_auth_domain_digest_new(). It
	/// takes a message and that determines whether authentication is
	/// required for the request or not.</summary>
	/// <param name="domain">the #SoupAuthDomain</param>
	/// <param name="msg">the #SoupServerMessage being authenticated</param>
	/// <returns>%TRUE if <function>SoupAuthDomain</function> should challenge for
	/// authentication for a message to this path on this server.</returns>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class AuthDomainFilterForeverHandler
	{
		private Soup.AuthDomainFilter managedCallback;

		private GCHandle gch;

		public AuthDomainFilter NativeCallback;

		public AuthDomainFilterForeverHandler(Soup.AuthDomainFilter managed)
		{
			managedCallback = managed;
			// Never released here, so the filter stays callable for the life of the process
			// without an outside reference.
			gch = GCHandle.Alloc(this);
			NativeCallback = (IntPtr domain, IntPtr msg, IntPtr userData) =>
               {
                   try
                   {
                       Soup.AuthDomain domainOwnedManaged = (Soup.AuthDomain) GObject.Internal.InstanceWrapper.WrapHandle<Soup.AuthDomain>(domain, false);
                       Soup.ServerMessage msgOwnedManaged = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage>(msg, false);
                       bool raw_ret = managedCallback(domainOwnedManaged, msgOwnedManaged);
                       bool raw_ret_ = raw_ret;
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

	/// <summary>An authentication filter for #SoupAuthDomain<!-- -->s. This is what
	/// you will specify as the filter argument to
	/// soup_auth_domain_basic_new() or soup_auth_domain_digest_new(). It
	/// takes a message and that determines whether authentication is
	/// required for the request or not.</summary>
	/// <param name="domain">the #SoupAuthDomain</param>
	/// <param name="msg">the #SoupServerMessage being authenticated</param>
	/// <returns>%TRUE if <function>SoupAuthDomain</function> should challenge for
	/// authentication for a message to this path on this server.</returns>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class AuthDomainFilterAsyncHandler
	{
		private Soup.AuthDomainFilter managedCallback;

		private GCHandle gch;

		public AuthDomainFilter NativeCallback;

		public AuthDomainFilterAsyncHandler(Soup.AuthDomainFilter managed)
		{
			managedCallback = managed;
			// The root for a single call. It is released in the lambda once the filter has
			// returned.
			gch = GCHandle.Alloc(this);
			NativeCallback = (IntPtr domain, IntPtr msg, IntPtr userData) =>
               {
                   try
                   {
                       Soup.AuthDomain domainOwnedManaged = (Soup.AuthDomain) GObject.Internal.InstanceWrapper.WrapHandle<Soup.AuthDomain>(domain, false);
                       Soup.ServerMessage msgOwnedManaged = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage>(msg, false);
                       bool raw_ret = managedCallback(domainOwnedManaged, msgOwnedManaged);
                       bool raw_ret_ = raw_ret;
                       // Unroots the handler after the first successful call. An exception skips
                       // this line and the root stays in place.
                       gch.Free();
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

	/// <summary>An authentication filter for #SoupAuthDomain<!-- -->s. This is what
	/// you will specify as the filter argument to
	/// soup_auth_domain_basic_new() or soup_auth_domain_digest_new(). It
	/// takes a message and that determines whether authentication is
	/// required for the request or not.</summary>
	/// <param name="domain">the #SoupAuthDomain</param>
	/// <param name="msg">the #SoupServerMessage being authenticated</param>
	/// <returns>%TRUE if <function>SoupAuthDomain</function> should challenge for
	/// authentication for a message to this path on this server.</returns>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class AuthDomainFilterNotifiedHandler
	{
		public AuthDomainFilter NativeCallback;

		/// <summary>
		/// Holds the destroy delegate so it stays alive as long as the handler.
		/// </summary>
		public GLib.Internal.DestroyNotify DestroyNotify;

		private Soup.AuthDomainFilter managedCallback;

		private GCHandle gch;

		public AuthDomainFilterNotifiedHandler(Soup.AuthDomainFilter managed)
		{
			// Cleared together with NativeCallback when no filter is given. That case passes null
			// to native code and allocates nothing.
			DestroyNotify = DestroyCallback;
			managedCallback = managed;
			if(managedCallback == null)
			{
				NativeCallback = null;
				DestroyNotify = null;
				return;
			}
			// Released only by DestroyCallback, so native code must call DestroyNotify exactly
			// once.
			gch = GCHandle.Alloc(this);
			NativeCallback = (IntPtr domain, IntPtr msg, IntPtr userData) =>
               {
                   try
                   {
                       Soup.AuthDomain domainOwnedManaged = (Soup.AuthDomain) GObject.Internal.InstanceWrapper.WrapHandle<Soup.AuthDomain>(domain, false);
                       Soup.ServerMessage msgOwnedManaged = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage>(msg, false);
                       bool raw_ret = managedCallback(domainOwnedManaged, msgOwnedManaged);
                       bool raw_ret_ = raw_ret;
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
			// A second call would throw InvalidOperationException from GCHandle.Free.
			gch.Free();
		}
	}
}
