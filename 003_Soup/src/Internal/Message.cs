/*
 * Exposes only the native GType lookup for messages, which the managed Message wrapper uses for
 * GetGType.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class Message
	{
		[DllImport("Soup", EntryPoint = "soup_message_get_type")]
		public static extern UIntPtr GetGType();
	}
}
