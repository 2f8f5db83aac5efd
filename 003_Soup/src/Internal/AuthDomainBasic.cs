/*
 * Binds the native Basic auth domain type and its credential-check callback, and adapts a managed
 * Soup.AuthDomainBasicAuthCallback into the native AuthDomainBasicAuthCallback delegate. Each of
 * the four handler classes builds the same NativeCallback: it wraps the native domain and message
 * as managed objects, converts username and password to strings, calls the managed callback and
 * returns its bool. The handlers differ only in how long they stay reachable: until the first
 * call, not rooted at all, rooted permanently, or rooted until DestroyNotify runs. NativeCallback
 * and DestroyNotify match the types of SetAuthCallback's callback and dnotify parameters.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;

namespace Soup.Internal  {

	/// <summary>
	/// <para>
	/// An HTTP Basic auth domain
	/// </para>
	/// </summary>
	/// <remarks>
	/// <para>
	/// An HTTP Basic auth domain.
	/// </para>
	/// </remarks>
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	[SuppressMessage("Microsoft.Style", "IDE1006:Naming rule violation", Justification="Stop complaining..")]
	public class AuthDomainBasic
	{
		/// <summary>
		/// Returns the native GType id of the Basic auth domain type as a pointer-sized unsigned
		/// integer.
		/// </summary>
		[DllImport("Soup", EntryPoint="soup_auth_domain_basic_get_type")]
		public static extern UIntPtr GetGType();

		/// <summary>
		/// <para>
		/// Sets up an "authentication callback" on <paramref name="domain"/>, which will be
		/// called to check the credentials of a message.
		/// </para>
		/// </summary>
		/// <param name="domain">
		/// A <see cref="AuthDomainBasic"/>
		/// </param>
		/// <param name="callback">
		/// the callback
		/// </param>
		/// <param name="userData">
		/// data to pass to <paramref name="callback"/>
		/// </param>
		/// <param name="dnotify">
		/// #GDestroyNotify to call when it is done with <paramref name="userData"/>.
		/// </param>
		/// <remarks>
		/// <para>
		/// The <paramref name="callback"/> should return <see langword="true"/> if the message's
		/// authorization is valid, <see langword="false"/> if it is unknown or invalid.
		/// </para>
		/// </remarks>
		[DllImport("Soup", EntryPoint="soup_auth_domain_basic_set_auth_callback")]
		public static extern void SetAuthCallback(IntPtr domain, AuthDomainBasicAuthCallback callback, IntPtr userData, GLib.Internal.DestroyNotify dnotify);
	}

	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class AuthDomainBasicAuthCallbackAsyncHandler
	{
		Soup.AuthDomainBasicAuthCallback managedCallback;
		/// <summary>
		/// Keeps this handler, and with it NativeCallback, from being collected while native code
		/// may still call the delegate.
		/// </summary>
		System.Runtime.InteropServices.GCHandle gch;

		public AuthDomainBasicAuthCallback NativeCallback;

		public AuthDomainBasicAuthCallbackAsyncHandler (Soup.AuthDomainBasicAuthCallback managed)
		{
			this.managedCallback = managed;
			gch = System.Runtime.InteropServices.GCHandle.Alloc (this);
			NativeCallback = (domain, msg, username, password, userData) => {
				try {
					// The native domain and message pointers are wrapped as managed objects before
					// the managed callback sees them.
					Soup.AuthDomain domainManaged = (Soup.AuthDomain) GObject.Internal.InstanceWrapper.WrapHandle<Soup.AuthDomain> (domain, false);
					Soup.ServerMessage msgManaged = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage> (msg, false);
					string usernameManaged = username.ConvertToString ();
					string passwordManaged = password.ConvertToString ();
					bool result = managedCallback (domainManaged, msgManaged, usernameManaged, passwordManaged);
					// The GCHandle is freed right after the first successful call, so this handler
					// suits a callback that is invoked only once.
					gch.Free ();
					return result;
				} catch (Exception e) {
					// Exceptions are reported through GLib.UnhandledException and then rethrown to
					// the native caller.
					GLib.UnhandledException.Raise (e);
					throw;
				}
			};
		}
	}

	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class AuthDomainBasicAuthCallbackCallHandler
	{
		Soup.AuthDomainBasicAuthCallback managedCallback;

		public AuthDomainBasicAuthCallback NativeCallback;

		public AuthDomainBasicAuthCallbackCallHandler (Soup.AuthDomainBasicAuthCallback managed)
		{
			this.managedCallback = managed;
			// No GCHandle is taken here, so the caller must keep this handler referenced for as
			// long as native code can call NativeCallback.
			NativeCallback = (domain, msg, username, password, userData) => {
					try {
					Soup.AuthDomain domainManaged = (Soup.AuthDomain) GObject.Internal.InstanceWrapper.WrapHandle<Soup.AuthDomain> (domain, false);
					Soup.ServerMessage msgManaged = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage> (msg, false);
					string usernameManaged = username.ConvertToString ();
					string passwordManaged = password.ConvertToString ();
					return managedCallback (domainManaged, msgManaged, usernameManaged, passwordManaged);
				} catch (Exception e) {
					GLib.UnhandledException.Raise (e);
					throw;
				}
			};
		}
	}

	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class AuthDomainBasicAuthCallbackForeverHandler
	{
		Soup.AuthDomainBasicAuthCallback managedCallback;
		System.Runtime.InteropServices.GCHandle gch;

		public AuthDomainBasicAuthCallback NativeCallback;

		public AuthDomainBasicAuthCallbackForeverHandler (Soup.AuthDomainBasicAuthCallback managed)
		{
			this.managedCallback = managed;
			// Allocated and never freed by this class, so the handler and its delegate stay alive
			// for the rest of the process.
			gch = System.Runtime.InteropServices.GCHandle.Alloc (this);
			NativeCallback = (domain, msg, username, password, userData) => {
					try {
					Soup.AuthDomain domainManaged = (Soup.AuthDomain) GObject.Internal.InstanceWrapper.WrapHandle<Soup.AuthDomain> (domain, false);
					Soup.ServerMessage msgManaged = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage> (msg, false);
					string usernameManaged = username.ConvertToString ();
					string passwordManaged = password.ConvertToString ();
					return managedCallback (domainManaged, msgManaged, usernameManaged, passwordManaged);
				} catch (Exception e) {
					GLib.UnhandledException.Raise (e);
					throw;
				}
			};
		}
	}

	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class AuthDomainBasicAuthCallbackNotifiedHandler
	{
		public AuthDomainBasicAuthCallback NativeCallback;

		public GLib.Internal.DestroyNotify DestroyNotify;

		Soup.AuthDomainBasicAuthCallback managedCallback;
		System.Runtime.InteropServices.GCHandle gch;


		public AuthDomainBasicAuthCallbackNotifiedHandler (Soup.AuthDomainBasicAuthCallback managed)
		{
			DestroyNotify = DestroyCallback;

			this.managedCallback = managed;
			// A null managed callback yields a null NativeCallback and a null DestroyNotify, and
			// no GCHandle is allocated, leaving nothing for DestroyCallback to free.
			if (managedCallback == null) {
				NativeCallback = null;
				DestroyNotify = null;
				return;
			}
			gch = System.Runtime.InteropServices.GCHandle.Alloc (this);
			NativeCallback = (domain, msg, username, password, userData) => {
				try {
					Soup.AuthDomain domainManaged = (Soup.AuthDomain) GObject.Internal.InstanceWrapper.WrapHandle<Soup.AuthDomain> (domain, false);
					Soup.ServerMessage msgManaged = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage> (msg, false);
					string usernameManaged = username.ConvertToString ();
					string passwordManaged = password.ConvertToString ();
					return managedCallback (domainManaged, msgManaged, usernameManaged, passwordManaged);
				} catch (Exception e) {
					GLib.UnhandledException.Raise (e);
					throw;
				}
			};
		}

		void DestroyCallback (IntPtr userData)
		{
			// Runs through DestroyNotify when native code is done with the user data; releasing
			// the GCHandle lets the handler and its delegate be collected.
			gch.Free ();
		}
	}
}
