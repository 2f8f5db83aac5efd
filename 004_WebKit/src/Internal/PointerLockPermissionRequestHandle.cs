/*
 * Typed object handle for pointer lock permission requests.
 */
namespace WebKit.Internal;

public class PointerLockPermissionRequestHandle : GObject.Internal.ObjectHandle
{
    public PointerLockPermissionRequestHandle(System.IntPtr handle) : base(handle)
    {
    }
}
