/*
 * Wraps a geolocation permission request pointer as a GObject handle.
 */
namespace WebKit.Internal;

public class GeolocationPermissionRequestHandle : GObject.Internal.ObjectHandle
{
    public GeolocationPermissionRequestHandle(System.IntPtr handle) : base(handle)
    {
    }
}
