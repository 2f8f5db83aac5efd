namespace Soup.Internal
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Path is never null. The connection is borrowed: the handler takes its own reference if it
	/// keeps it.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void ServerWebsocketCallback(nint server, nint msg, GLib.Internal.NonNullableUtf8StringHandle path, nint connection, nint userData);

	/// <summary>
	/// For a handler that native code keeps until it calls DestroyNotify: the GC handle keeps this
	/// object, and with it NativeCallback, alive until then.
	/// </summary>
	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX"), System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class ServerWebsocketCallbackNotifiedHandler
	{
		public ServerWebsocketCallback? NativeCallback;
		public GLib.Internal.DestroyNotify? DestroyNotify;

		Soup.ServerWebsocketCallback managedCallback;
		GCHandle gch;

		public ServerWebsocketCallbackNotifiedHandler(Soup.ServerWebsocketCallback managed)
		{
			DestroyNotify = DestroyCallback;
			managedCallback = managed;
			// A null callback passes null pointers and allocates no GC handle.
			if (managedCallback == null)
			{
				NativeCallback = null;
				DestroyNotify = null;
				return;
			}
			gch = GCHandle.Alloc(this);
			NativeCallback = (server, msg, path, connection, userData) =>
			{
				try
				{
					var serverManaged = (Soup.Server) GObject.Internal.InstanceWrapper.WrapHandle<Soup.Server>(server, false);
					var msgManaged = (Soup.ServerMessage) GObject.Internal.InstanceWrapper.WrapHandle<Soup.ServerMessage>(msg, false);
					var connectionManaged = (Soup.WebsocketConnection) GObject.Internal.InstanceWrapper.WrapHandle<Soup.WebsocketConnection>(connection, false);
					managedCallback(serverManaged, msgManaged, path.ConvertToString(), connectionManaged);
				}
				catch (Exception e)
				{
					GLib.UnhandledException.Raise(e);
					throw;
				}
			};
		}

		void DestroyCallback(nint userData)
		{
			gch.Free();
		}
	}
}
