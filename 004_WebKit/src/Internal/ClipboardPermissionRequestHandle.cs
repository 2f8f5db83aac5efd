/*
 * Instance handle for clipboard permission requests; adds nothing to ObjectHandle.
 */
namespace WebKit.Internal;

public class ClipboardPermissionRequestHandle : GObject.Internal.ObjectHandle
{
    public ClipboardPermissionRequestHandle(System.IntPtr handle) : base(handle)
    {
    }
}
