using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to the opaque private part of a PolicyDecision; equal handles point at the same memory.
/// </summary>
public abstract class PolicyDecisionPrivateHandle : SafeHandle
{
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected PolicyDecisionPrivateHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    public override bool Equals(object? obj) => obj is PolicyDecisionPrivateHandle other && handle.Equals(other.handle);

    public override int GetHashCode() => handle.GetHashCode();
}

/// <summary>
/// The record is opaque: it can be neither copied nor freed here.
/// </summary>
public class PolicyDecisionPrivateOwnedHandle : PolicyDecisionPrivateHandle
{
    public PolicyDecisionPrivateOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    protected override bool ReleaseHandle() => throw new NotSupportedException("Can't free this handle");
}
