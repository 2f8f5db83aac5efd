/*
 * Typed object handle for print operations.
 */
namespace WebKit.Internal;

public class PrintOperationHandle : GObject.Internal.ObjectHandle
{
    public PrintOperationHandle(System.IntPtr handle) : base(handle)
    {
    }
}
