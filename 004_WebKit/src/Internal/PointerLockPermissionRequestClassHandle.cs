/*
 * Wraps a pointer to a pointer lock permission request class struct in a SafeHandle, in two forms:
 * an unowned view and an owned block. Unowned handles never free memory, and releasing one throws.
 * Owned memory comes from GLib Malloc, through Create, or from Memdup2, through Copy, and is
 * returned with GLib Free, so the same allocator is used at both ends.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a PointerLockPermissionRequestClass struct; equal handles point at the same memory.
/// </summary>
public abstract class PointerLockPermissionRequestClassHandle : SafeHandle
{
    /// <summary>
    /// A zero pointer counts as invalid, so SafeHandle never calls ReleaseHandle for it.
    /// </summary>
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected PointerLockPermissionRequestClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    /// <summary>
    /// Equality compares only the pointer, so an owned handle and an unowned handle to the same
    /// struct are equal.
    /// </summary>
    public override bool Equals(object? obj) => obj is PointerLockPermissionRequestClassHandle other && handle.Equals(other.handle);

    public override int GetHashCode() => handle.GetHashCode();
}

public class PointerLockPermissionRequestClassUnownedHandle : PointerLockPermissionRequestClassHandle
{
    public PointerLockPermissionRequestClassUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Copies the struct into a new GLib block owned by the result.
    /// </summary>
    public PointerLockPermissionRequestClassOwnedHandle Copy() => new(GLib.Functions.Memdup2(handle, (nuint) Marshal.SizeOf<PointerLockPermissionRequestClassData>()));

    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class PointerLockPermissionRequestClassOwnedHandle : PointerLockPermissionRequestClassHandle
{
    public PointerLockPermissionRequestClassOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Allocates a zeroed struct.
    /// </summary>
    public static PointerLockPermissionRequestClassOwnedHandle Create()
    {
        var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf<PointerLockPermissionRequestClassData>());
        // A default struct is written first so that the fields start zeroed instead of holding
        // whatever Malloc left in the block.
        Marshal.StructureToPtr(new PointerLockPermissionRequestClassData(), ptr, false);
        return new PointerLockPermissionRequestClassOwnedHandle(ptr);
    }

    protected override bool ReleaseHandle()
    {
        GLib.Functions.Free(handle);
        return true;
    }
}
