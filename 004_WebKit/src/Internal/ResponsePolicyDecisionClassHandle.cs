/*
 * Wraps a pointer to a response policy decision class struct in a SafeHandle, as either an unowned
 * view or an owned block. Unowned handles throw if they are released. Owned blocks come from GLib
 * Malloc or Memdup2 and are returned with GLib Free.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a ResponsePolicyDecisionClass struct; equal handles point at the same memory.
/// </summary>
public abstract class ResponsePolicyDecisionClassHandle : SafeHandle
{
    /// <summary>
    /// A zero pointer is invalid, so SafeHandle skips ReleaseHandle for handles that were never
    /// set.
    /// </summary>
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected ResponsePolicyDecisionClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    /// <summary>
    /// Equality compares only the pointer, so an owned handle and an unowned handle to the same
    /// struct are equal.
    /// </summary>
    public override bool Equals(object? obj) => obj is ResponsePolicyDecisionClassHandle other && handle.Equals(other.handle);

    public override int GetHashCode() => handle.GetHashCode();
}

public class ResponsePolicyDecisionClassUnownedHandle : ResponsePolicyDecisionClassHandle
{
    public ResponsePolicyDecisionClassUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Copies the struct into a new GLib block owned by the result.
    /// </summary>
    public ResponsePolicyDecisionClassOwnedHandle Copy() => new(GLib.Functions.Memdup2(handle, (nuint) Marshal.SizeOf<ResponsePolicyDecisionClassData>()));

    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class ResponsePolicyDecisionClassOwnedHandle : ResponsePolicyDecisionClassHandle
{
    public ResponsePolicyDecisionClassOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Allocates a zeroed struct.
    /// </summary>
    public static ResponsePolicyDecisionClassOwnedHandle Create()
    {
        // SizeOf includes the embedded PolicyDecisionClassData and its eight reserved slots, so
        // the block covers the whole class struct.
        var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf<ResponsePolicyDecisionClassData>());
        Marshal.StructureToPtr(new ResponsePolicyDecisionClassData(), ptr, false);
        return new ResponsePolicyDecisionClassOwnedHandle(ptr);
    }

    protected override bool ReleaseHandle()
    {
        GLib.Functions.Free(handle);
        return true;
    }
}
