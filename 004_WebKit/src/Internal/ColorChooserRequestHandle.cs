/*
 * Instance handle for color chooser requests; adds nothing to ObjectHandle.
 */
namespace WebKit.Internal;

public class ColorChooserRequestHandle : GObject.Internal.ObjectHandle
{
    public ColorChooserRequestHandle(System.IntPtr handle) : base(handle)
    {
    }
}
