/*
 * Wraps a find controller pointer as a GObject handle.
 */
namespace WebKit.Internal;

public class FindControllerHandle : GObject.Internal.ObjectHandle
{
    public FindControllerHandle(System.IntPtr handle) : base(handle)
    {
    }
}
