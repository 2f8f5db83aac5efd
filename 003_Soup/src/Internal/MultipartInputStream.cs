/*
 * Native entry points for a multipart input stream: its GType, a constructor over a message and a
 * base stream, the current part's headers, and synchronous and async-finish calls to move to the
 * next part.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class MultipartInputStream
	{
		[DllImport("Soup", EntryPoint = "soup_multipart_input_stream_get_type")]
		public static extern UIntPtr GetGType();

		/// <summary>
		/// The headers come back as an unowned handle, so disposing it frees nothing.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_multipart_input_stream_get_headers")]
		public static extern Soup.Internal.MessageHeadersUnownedHandle GetHeaders(IntPtr multipart);

		[DllImport("Soup", EntryPoint = "soup_multipart_input_stream_new")]
		public static extern IntPtr New(IntPtr msg, IntPtr baseStream);

		/// <summary>
		/// The error comes back as an owned handle that the caller must dispose.
		/// </summary>
		[DllImport("Soup", EntryPoint = "soup_multipart_input_stream_next_part")]
		public static extern IntPtr NextPart(IntPtr multipart, IntPtr cancellable, out GLib.Internal.ErrorOwnedHandle error);

		[DllImport("Soup", EntryPoint = "soup_multipart_input_stream_next_part_finish")]
		public static extern IntPtr NextPartFinish(IntPtr multipart, IntPtr result, out GLib.Internal.ErrorOwnedHandle error);
	}
}
