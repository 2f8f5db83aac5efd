/*
 * Wraps a form submission request pointer as a GObject handle.
 */
namespace WebKit.Internal;

public class FormSubmissionRequestHandle : GObject.Internal.ObjectHandle
{
    public FormSubmissionRequestHandle(System.IntPtr handle) : base(handle)
    {
    }
}
