/*
 * Wraps a geolocation manager pointer as a GObject handle.
 */
namespace WebKit.Internal;

public class GeolocationManagerHandle : GObject.Internal.ObjectHandle
{
    public GeolocationManagerHandle(System.IntPtr handle) : base(handle)
    {
    }
}
