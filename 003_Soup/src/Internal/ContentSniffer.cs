/*
 * Bindings that create a content sniffer and sniff a message's content type from a buffer.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class ContentSniffer
	{
		[DllImport("Soup", EntryPoint = "soup_content_sniffer_get_type")]
		public static extern UIntPtr GetGType();

		[DllImport("Soup", EntryPoint = "soup_content_sniffer_new")]
		public static extern IntPtr New();

		/// <summary>
		/// Both the returned string and the out parameter table come back in owned handles.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_content_sniffer_sniff")]
		public static extern GLib.Internal.NonNullableUtf8StringOwnedHandle Sniff(IntPtr sniffer, IntPtr msg, GLib.Internal.BytesHandle buffer, out GLib.Internal.HashTableOwnedHandle @params);
	}
}
