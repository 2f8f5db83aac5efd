/*
 * Wraps a native website policies pointer as a GObject object handle.
 */
namespace WebKit.Internal;

public class WebsitePoliciesHandle : GObject.Internal.ObjectHandle
{
    public WebsitePoliciesHandle(System.IntPtr handle) : base(handle)
    {
    }
}
