/*
 * SafeHandle subclasses over the native clipboard permission request class struct: an abstract
 * base comparing by pointer, an unowned variant that never frees its memory, and an owned variant
 * freed with GLib. Owned memory comes from Create, which allocates and zero-fills, or from Copy,
 * which duplicates the bytes of an unowned struct.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a ClipboardPermissionRequestClass struct; equal handles point at the same memory.
/// </summary>
public abstract class ClipboardPermissionRequestClassHandle : SafeHandle
{
    /// <summary>
    /// The base constructor starts from a zero pointer, so a handle stays invalid until SetHandle
    /// stores a real one.
    /// </summary>
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected ClipboardPermissionRequestClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    public override bool Equals(object? obj) => obj is ClipboardPermissionRequestClassHandle other && handle.Equals(other.handle);

    public override int GetHashCode() => handle.GetHashCode();
}

public class ClipboardPermissionRequestClassUnownedHandle : ClipboardPermissionRequestClassHandle
{
    public ClipboardPermissionRequestClassUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Copies the struct into a new GLib block owned by the result.
    /// </summary>
    public ClipboardPermissionRequestClassOwnedHandle Copy() => new(GLib.Functions.Memdup2(handle, (nuint) Marshal.SizeOf<ClipboardPermissionRequestClassData>()));

    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class ClipboardPermissionRequestClassOwnedHandle : ClipboardPermissionRequestClassHandle
{
    public ClipboardPermissionRequestClassOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Allocates a zeroed struct.
    /// </summary>
    public static ClipboardPermissionRequestClassOwnedHandle Create()
    {
        var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf<ClipboardPermissionRequestClassData>());
        // Malloc leaves memory uninitialised; writing a default struct zeroes every field, and
        // false skips freeing old contents that do not exist.
        Marshal.StructureToPtr(new ClipboardPermissionRequestClassData(), ptr, false);
        return new ClipboardPermissionRequestClassOwnedHandle(ptr);
    }

    protected override bool ReleaseHandle()
    {
        GLib.Functions.Free(handle);
        return true;
    }
}
