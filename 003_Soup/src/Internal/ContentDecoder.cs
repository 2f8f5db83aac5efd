/*
 * Exposes only the content decoder's native type id, as a pointer-sized unsigned value.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class ContentDecoder
	{
		[DllImport("Soup", EntryPoint = "soup_content_decoder_get_type")]
		public static extern UIntPtr GetGType();
	}
}
