/*
 * Declares P/Invoke entry points for a native authentication request. Each call except GetGType
 * takes the request as a raw IntPtr, so no SafeHandle keeps the object alive during the call; the
 * caller must. Getters returning NonNullableUtf8StringUnownedHandle leave the string in native
 * ownership, while GetProposedCredential and GetSecurityOrigin return owned handles that managed
 * code releases. Booleans cross the boundary as 4-byte values through UnmanagedType.Bool, matching
 * the int-sized gboolean.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Runtime.InteropServices;

namespace WebKit.Internal {
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class AuthenticationRequest {
		[DllImport ("WebKit", EntryPoint = "webkit_authentication_request_get_type")]
		public static extern nuint GetGType();
		
		/// <summary>
		/// The credential is passed as a SafeHandle, so the marshaller holds a reference on it for
		/// the length of the call.
		/// </summary>
		[DllImport ("WebKit", EntryPoint = "webkit_authentication_request_authenticate")]
		[Version ("2.2")]
		public static extern void Authenticate(
			IntPtr /* WebKitAuthenticationRequest* */ request,
			CredentialHandle? /* WebKitCredential */ credential
		);
		
		[DllImport ("WebKit", EntryPoint = "webkit_authentication_request_can_save_credentials")]
		[Version ("2.2")]
		[return: MarshalAsAttribute (UnmanagedType.Bool)]
		public static extern bool CanSaveCredentials(IntPtr /* WebKitAuthenticationRequest* */ request);
		
		[DllImport ("WebKit", EntryPoint = "webkit_authentication_request_cancel")]
		[Version ("2.2")]
		public static extern void Cancel(IntPtr /* WebKitAuthenticationRequest* */ request);
		
		/// <summary>
		/// The result is a Gio TlsPasswordFlags value, whose members are bit flags and may be
		/// combined.
		/// </summary>
		[DllImport ("WebKit", EntryPoint = "webkit_authentication_request_get_certificate_pin_flags")]
		[Version ("2.34")]
		public static extern Gio.TlsPasswordFlags GetCertificatePinFlags(IntPtr /* WebKitAuthenticationRequest* */ request);
		
		/// <summary>
		/// The host string stays owned by the request and is not freed through the returned handle.
		/// </summary>
		[DllImport ("WebKit", EntryPoint = "webkit_authentication_request_get_host")]
		[Version ("2.2")]
		public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetHost(IntPtr /* WebKitAuthenticationRequest* */ request);
		
		[DllImport ("WebKit", EntryPoint = "webkit_authentication_request_get_port")]
		[Version ("2.2")]
		public static extern uint GetPort(IntPtr /* WebKitAuthenticationRequest* */ request);
		
		/// <summary>
		/// The owned return type means the credential is released when the handle is disposed or
		/// finalized.
		/// </summary>
		[DllImport ("WebKit", EntryPoint = "webkit_authentication_request_get_proposed_credential")]
		[Version ("2.2")]
		public static extern CredentialOwnedHandle GetProposedCredential(IntPtr /* WebKitAuthenticationRequest* */ request);
		
		[DllImport ("WebKit", EntryPoint = "webkit_authentication_request_get_realm")]
		[Version ("2.2")]
		public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetRealm(IntPtr /* WebKitAuthenticationRequest* */ request);
		
		[DllImport ("WebKit", EntryPoint = "webkit_authentication_request_get_scheme")]
		[Version ("2.2")]
		public static extern AuthenticationScheme GetScheme(IntPtr /* WebKitAuthenticationRequest* */ request);
		
		[DllImport ("WebKit", EntryPoint = "webkit_authentication_request_get_security_origin")]
		[Version ("2.30")]
		public static extern SecurityOriginOwnedHandle GetSecurityOrigin(IntPtr /* WebKitAuthenticationRequest* */ request);
		
		[DllImport ("WebKit", EntryPoint = "webkit_authentication_request_is_for_proxy")]
		[Version ("2.2")]
		[return: MarshalAsAttribute (UnmanagedType.Bool)]
		public static extern bool IsForProxy(IntPtr /* WebKitAuthenticationRequest* */ request);
		
		[DllImport ("WebKit", EntryPoint = "webkit_authentication_request_is_retry")]
		[Version ("2.2")]
		[return: MarshalAsAttribute (UnmanagedType.Bool)]
		public static extern bool IsRetry(IntPtr /* WebKitAuthenticationRequest* */ request);
		
		/// <summary>
		/// enabled is marshalled as a 4-byte BOOL, like the boolean results above.
		/// </summary>
		[DllImport ("WebKit", EntryPoint = "webkit_authentication_request_set_can_save_credentials")]
		[Version ("2.30")]
		public static extern void SetCanSaveCredentials(
			IntPtr /* WebKitAuthenticationRequest* */ request,
			[MarshalAsAttribute (UnmanagedType.Bool)] bool enabled
		);
		
		[DllImport ("WebKit", EntryPoint = "webkit_authentication_request_set_proposed_credential")]
		[Version ("2.30")]
		public static extern void SetProposedCredential(
			IntPtr /* WebKitAuthenticationRequest* */ request,
			CredentialHandle credential
		);
	}
}
