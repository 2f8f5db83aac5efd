/*
 * Wraps a native URI response pointer in the GObject object handle type.
 */
namespace WebKit.Internal;

public class URIResponseHandle : GObject.Internal.ObjectHandle
{
    public URIResponseHandle(System.IntPtr handle) : base(handle)
    {
    }
}
