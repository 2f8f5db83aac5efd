/*
 * Gives the websocket connection's native GType lookup and a typed object handle whose behaviour
 * comes entirely from its GObject base.
 */
namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[global::System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[global::System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class WebsocketConnection
	{
		[DllImport("Soup", EntryPoint = "soup_websocket_connection_get_type")]
		public static extern UIntPtr GetGType();
	}

	public class WebsocketConnectionHandle : GObject.Internal.ObjectHandle
	{
		public WebsocketConnectionHandle(IntPtr handle) : base(handle)
		{
		}
	}
}
