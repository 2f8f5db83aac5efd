/*
 * Native entry points for the text-file cookie jar: its GType lookup and a constructor that
 * returns a bare pointer.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class CookieJarText
	{
		[DllImport("Soup", EntryPoint = "soup_cookie_jar_text_get_type")]
		public static extern UIntPtr GetGType();

		/// <summary>
		/// The C# bool marshals by default as a four-byte integer, matching a C gboolean.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_cookie_jar_text_new")]
		public static extern IntPtr New(GLib.Internal.NonNullableUtf8StringHandle filename, bool readOnly);
	}
}
