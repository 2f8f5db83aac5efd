/*
 * Wraps memory laid out as GeolocationPermissionRequestClassData. The unowned handle borrows a
 * pointer and can duplicate the struct with Memdup2. The owned handle allocates a zeroed block, or
 * takes over a given one, and frees it with GLib when released.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a GeolocationPermissionRequestClass struct; equal handles point at the same memory.
/// </summary>
public abstract class GeolocationPermissionRequestClassHandle : SafeHandle
{
    /// <summary>
    /// A null pointer counts as invalid, so no release runs for it.
    /// </summary>
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected GeolocationPermissionRequestClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    /// <summary>
    /// Equality depends only on the address, not on ownership or contents.
    /// </summary>
    public override bool Equals(object? obj) => obj is GeolocationPermissionRequestClassHandle other && handle.Equals(other.handle);

    public override int GetHashCode() => handle.GetHashCode();
}

public class GeolocationPermissionRequestClassUnownedHandle : GeolocationPermissionRequestClassHandle
{
    public GeolocationPermissionRequestClassUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Copies the struct into a new GLib block owned by the result.
    /// </summary>
    public GeolocationPermissionRequestClassOwnedHandle Copy() => new(GLib.Functions.Memdup2(handle, (nuint) Marshal.SizeOf<GeolocationPermissionRequestClassData>()));

    /// <summary>
    /// SafeHandle skips release for handles that do not own their pointer, so this throws only if
    /// it is called directly.
    /// </summary>
    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class GeolocationPermissionRequestClassOwnedHandle : GeolocationPermissionRequestClassHandle
{
    public GeolocationPermissionRequestClassOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Allocates a zeroed struct.
    /// </summary>
    public static GeolocationPermissionRequestClassOwnedHandle Create()
    {
        // The block size is the marshalled size of the struct, the same size Copy passes to
        // Memdup2.
        var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf<GeolocationPermissionRequestClassData>());
        // Zero-fills the block; the false argument is needed because there are no old contents to
        // free first.
        Marshal.StructureToPtr(new GeolocationPermissionRequestClassData(), ptr, false);
        return new GeolocationPermissionRequestClassOwnedHandle(ptr);
    }

    protected override bool ReleaseHandle()
    {
        GLib.Functions.Free(handle);
        return true;
    }
}
