/*
 * Handle for response policy decisions, derived from the policy decision handle.
 */
namespace WebKit.Internal;

public class ResponsePolicyDecisionHandle : PolicyDecisionHandle
{
    public ResponsePolicyDecisionHandle(System.IntPtr handle) : base(handle)
    {
    }
}
