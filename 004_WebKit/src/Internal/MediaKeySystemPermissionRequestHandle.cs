/*
 * Typed object handle for media key system permission requests.
 */
namespace WebKit.Internal;

public class MediaKeySystemPermissionRequestHandle : GObject.Internal.ObjectHandle
{
    public MediaKeySystemPermissionRequestHandle(System.IntPtr handle) : base(handle)
    {
    }
}
