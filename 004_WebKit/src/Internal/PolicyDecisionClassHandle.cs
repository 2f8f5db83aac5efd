using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a PolicyDecisionClass struct; equal handles point at the same memory.
/// </summary>
public abstract class PolicyDecisionClassHandle : SafeHandle
{
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected PolicyDecisionClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    public override bool Equals(object? obj) => obj is PolicyDecisionClassHandle other && handle.Equals(other.handle);

    public override int GetHashCode() => handle.GetHashCode();
}

public class PolicyDecisionClassUnownedHandle : PolicyDecisionClassHandle
{
    public PolicyDecisionClassUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Copies the struct into a new GLib block owned by the result.
    /// </summary>
    public PolicyDecisionClassOwnedHandle Copy() => new(GLib.Functions.Memdup2(handle, (nuint) Marshal.SizeOf<PolicyDecisionClassData>()));

    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class PolicyDecisionClassOwnedHandle : PolicyDecisionClassHandle
{
    public PolicyDecisionClassOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Allocates a zeroed struct.
    /// </summary>
    public static PolicyDecisionClassOwnedHandle Create()
    {
        var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf<PolicyDecisionClassData>());
        Marshal.StructureToPtr(new PolicyDecisionClassData(), ptr, false);
        return new PolicyDecisionClassOwnedHandle(ptr);
    }

    protected override bool ReleaseHandle()
    {
        GLib.Functions.Free(handle);
        return true;
    }
}
