/*
 * Declares raw P/Invoke bindings for WebKit credentials, a boxed type held through credential
 * handles. The three constructors build a credential from a username and password, from a
 * certificate pointer, or from a certificate PIN, each with a persistence mode, and return an
 * owned handle. The getters read the stored fields. Copy and Free are the native copy and release
 * entries, and GetGType supplies the type that CredentialHandle passes to the GObject boxed copy
 * and free calls.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
#nullable enable
namespace WebKit.Internal {
	[UnsupportedOSPlatform("OSX")]
	[UnsupportedOSPlatform("Windows")]
	public class Credential {
		[DllImport("WebKit", EntryPoint = "webkit_credential_new")]
		[Version("2.2")]
		public static extern WebKit.Internal.CredentialOwnedHandle New(GLib.Internal.NonNullableUtf8StringHandle username, GLib.Internal.NonNullableUtf8StringHandle password, WebKit.CredentialPersistence persistence);

		[DllImport("WebKit", EntryPoint = "webkit_credential_new_for_certificate")]
		[Version("2.34")]
		public static extern WebKit.Internal.CredentialOwnedHandle NewForCertificate(IntPtr certificate, WebKit.CredentialPersistence persistence);

		[DllImport("WebKit", EntryPoint = "webkit_credential_new_for_certificate_pin")]
		[Version("2.34")]
		public static extern WebKit.Internal.CredentialOwnedHandle NewForCertificatePin(GLib.Internal.NonNullableUtf8StringHandle pin, WebKit.CredentialPersistence persistence);

		[DllImport("WebKit", EntryPoint = "webkit_credential_get_type")]
		public static extern nuint GetGType();

		[DllImport("WebKit", EntryPoint = "webkit_credential_copy")]
		[Version("2.2")]
		public static extern WebKit.Internal.CredentialOwnedHandle Copy(WebKit.Internal.CredentialHandle credential);

		[DllImport("WebKit", EntryPoint = "webkit_credential_free")]
		[Version("2.2")]
		public static extern void Free(WebKit.Internal.CredentialHandle credential);

		[DllImport("WebKit", EntryPoint = "webkit_credential_get_certificate")]
		[Version("2.34")]
		public static extern IntPtr GetCertificate(WebKit.Internal.CredentialHandle credential);

		[DllImport("WebKit", EntryPoint = "webkit_credential_get_password")]
		[Version("2.2")]
		public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetPassword(WebKit.Internal.CredentialHandle credential);

		[DllImport("WebKit", EntryPoint = "webkit_credential_get_persistence")]
		[Version("2.2")]
		public static extern WebKit.CredentialPersistence GetPersistence(WebKit.Internal.CredentialHandle credential);

		[DllImport("WebKit", EntryPoint = "webkit_credential_get_username")]
		[Version("2.2")]
		public static extern GLib.Internal.NonNullableUtf8StringUnownedHandle GetUsername(WebKit.Internal.CredentialHandle credential);

		[DllImport("WebKit", EntryPoint = "webkit_credential_has_password")]
		[Version("2.2")]
		public static extern bool HasPassword(WebKit.Internal.CredentialHandle credential);
	}
}
