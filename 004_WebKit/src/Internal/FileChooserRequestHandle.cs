/*
 * Wraps a file chooser request pointer as a GObject handle.
 */
namespace WebKit.Internal;

public class FileChooserRequestHandle : GObject.Internal.ObjectHandle
{
    public FileChooserRequestHandle(System.IntPtr handle) : base(handle)
    {
    }
}
