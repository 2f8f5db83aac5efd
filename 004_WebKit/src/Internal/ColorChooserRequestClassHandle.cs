/*
 * SafeHandle subclasses over the native color chooser request class struct. The abstract base
 * treats a zero pointer as invalid and compares by address; the unowned variant wraps borrowed
 * memory and can Copy it into a fresh GLib block; the owned variant holds such a copy or a
 * zero-filled block from Create, and frees it with GLib on release.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a ColorChooserRequestClass struct; equal handles point at the same memory.
/// </summary>
public abstract class ColorChooserRequestClassHandle : SafeHandle
{
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected ColorChooserRequestClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    /// <summary>
    /// Equality compares addresses only, so two distinct copies with identical bytes are not equal.
    /// </summary>
    public override bool Equals(object? obj) => obj is ColorChooserRequestClassHandle other && handle.Equals(other.handle);

    public override int GetHashCode() => handle.GetHashCode();
}

public class ColorChooserRequestClassUnownedHandle : ColorChooserRequestClassHandle
{
    public ColorChooserRequestClassUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Copies the struct into a new GLib block owned by the result.
    /// </summary>
    public ColorChooserRequestClassOwnedHandle Copy() => new(GLib.Functions.Memdup2(handle, (nuint) Marshal.SizeOf<ColorChooserRequestClassData>()));

    /// <summary>
    /// ownsHandle is false for this class, so SafeHandle does not call this on dispose; reaching it
    /// throws.
    /// </summary>
    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class ColorChooserRequestClassOwnedHandle : ColorChooserRequestClassHandle
{
    public ColorChooserRequestClassOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Allocates a zeroed struct.
    /// </summary>
    public static ColorChooserRequestClassOwnedHandle Create()
    {
        var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf<ColorChooserRequestClassData>());
        Marshal.StructureToPtr(new ColorChooserRequestClassData(), ptr, false);
        return new ColorChooserRequestClassOwnedHandle(ptr);
    }

    protected override bool ReleaseHandle()
    {
        GLib.Functions.Free(handle);
        return true;
    }
}
