namespace WebKit;

using System;
using System.Runtime.Versioning;

/// <summary>
/// Provides details about interaction resulting in a resource load.
/// </summary>
[UnsupportedOSPlatform("OSX")]
[UnsupportedOSPlatform("Windows")]
public sealed class NavigationAction : GLib.BoxedRecord, global::GObject.GTypeProvider, global::GObject.InstanceFactory, IDisposable
{
	public Internal.NavigationActionOwnedHandle Handle { get; }

	public NavigationAction(Internal.NavigationActionOwnedHandle handle)
	{
		this.Handle = handle;
		this.Handle.SetMemoryPressure();
	}

	/// <summary>
	/// A borrowed pointer is copied through FromUnowned, so the wrapper never frees what it does not own.
	/// </summary>
	static object global::GObject.InstanceFactory.Create(nint handle, bool ownsHandle) => new NavigationAction(ownsHandle ? new Internal.NavigationActionOwnedHandle(handle) : Internal.NavigationActionOwnedHandle.FromUnowned(handle));

	public static GObject.Type GetGType() => (GObject.Type) WebKit.Internal.NavigationAction.GetGType();

	/// <summary>
	/// Return the #WebKitURIRequest associated with @navigation.
	/// </summary>
	/// <returns>a #WebKitURIRequest</returns>
	public WebKit.URIRequest GetRequest()
	{
		// The request belongs to the action, so only a toggle reference is added.
		var result = WebKit.Internal.NavigationAction.GetRequest(Handle);
		return (WebKit.URIRequest) GObject.Internal.InstanceWrapper.WrapHandle<WebKit.URIRequest>(result, false);
	}

	nint GLib.BoxedRecord.GetHandle() => Handle.DangerousGetHandle();

	public void Dispose() => Handle.Dispose();
}
