using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a GeolocationManagerClass struct; equal handles point at the same memory.
/// </summary>
public abstract class GeolocationManagerClassHandle : SafeHandle
{
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected GeolocationManagerClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    public override bool Equals(object? obj) => obj is GeolocationManagerClassHandle other && handle.Equals(other.handle);

    public override int GetHashCode() => handle.GetHashCode();
}

public class GeolocationManagerClassUnownedHandle : GeolocationManagerClassHandle
{
    public GeolocationManagerClassUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Copies the struct into a new GLib block owned by the result.
    /// </summary>
    public GeolocationManagerClassOwnedHandle Copy() => new(GLib.Functions.Memdup2(handle, (nuint) Marshal.SizeOf<GeolocationManagerClassData>()));

    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class GeolocationManagerClassOwnedHandle : GeolocationManagerClassHandle
{
    public GeolocationManagerClassOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Allocates a zeroed struct.
    /// </summary>
    public static GeolocationManagerClassOwnedHandle Create()
    {
        var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf<GeolocationManagerClassData>());
        Marshal.StructureToPtr(new GeolocationManagerClassData(), ptr, false);
        return new GeolocationManagerClassOwnedHandle(ptr);
    }

    protected override bool ReleaseHandle()
    {
        GLib.Functions.Free(handle);
        return true;
    }
}
