namespace WebKit.Internal
{
	using System;
	using System.Runtime.InteropServices;

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void URISchemeRequestCallback(IntPtr request, IntPtr userData);

	[System.Runtime.Versioning.UnsupportedOSPlatform("OSX")]
	[System.Runtime.Versioning.UnsupportedOSPlatform("Windows")]
	public class URISchemeRequestCallbackNotifiedHandler
	{
		public URISchemeRequestCallback NativeCallback;

		public GLib.Internal.DestroyNotify DestroyNotify;

		private WebKit.URISchemeRequestCallback managedCallback;

		private GCHandle gch;

		public URISchemeRequestCallbackNotifiedHandler(WebKit.URISchemeRequestCallback managed)
		{
			DestroyNotify = DestroyCallback;
			managedCallback = managed;
			// Released only by DestroyCallback, which the context calls when the scheme's handler is
			// dropped, so the handler stays callable as long as the scheme is registered.
			gch = GCHandle.Alloc(this);
			NativeCallback = (IntPtr request, IntPtr userData) =>
			{
				try
				{
					WebKit.URISchemeRequest requestManaged = (WebKit.URISchemeRequest) GObject.Internal.InstanceWrapper.WrapHandle<WebKit.URISchemeRequest>(request, false);
					managedCallback(requestManaged);
				}
				catch(Exception e)
				{
					GLib.UnhandledException.Raise(e);
				}
			};
		}

		private void DestroyCallback(IntPtr userData)
		{
			gch.Free();
		}
	}
}
