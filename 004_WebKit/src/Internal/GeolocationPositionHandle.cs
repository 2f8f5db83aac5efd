using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a boxed GeolocationPosition. Copies go through the boxed type, so they outlive this handle.
/// </summary>
public abstract class GeolocationPositionHandle : SafeHandle, IEquatable<GeolocationPositionHandle>
{
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected GeolocationPositionHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    public GeolocationPositionOwnedHandle OwnedCopy() => new(GObject.Internal.Functions.BoxedCopy(GeolocationPosition.GetGType(), handle));

    public GeolocationPositionUnownedHandle UnownedCopy() => new(GObject.Internal.Functions.BoxedCopy(GeolocationPosition.GetGType(), handle));

    public bool Equals(GeolocationPositionHandle? other) => other is not null && handle.Equals(other.handle);

    public override bool Equals(object? obj) => obj is GeolocationPositionHandle other && Equals(other);

    public override int GetHashCode() => handle.GetHashCode();
}

public class GeolocationPositionUnownedHandle : GeolocationPositionHandle
{
    private static GeolocationPositionUnownedHandle? nullHandle;
    public static GeolocationPositionUnownedHandle NullHandle => nullHandle ??= new GeolocationPositionUnownedHandle();

    internal GeolocationPositionUnownedHandle() : base(false)
    {
    }

    public GeolocationPositionUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class GeolocationPositionOwnedHandle : GeolocationPositionHandle
{
    internal GeolocationPositionOwnedHandle() : base(true)
    {
    }

    public GeolocationPositionOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Takes a copy of ptr; the caller keeps its own reference.
    /// </summary>
    public static GeolocationPositionOwnedHandle FromUnowned(IntPtr ptr) => new(GObject.Internal.Functions.BoxedCopy(GeolocationPosition.GetGType(), ptr));

    /// <summary>
    /// The native size of the record is not known, so no pressure is added.
    /// </summary>
    internal void SetMemoryPressure()
    {
    }

    protected override bool ReleaseHandle()
    {
        GObject.Internal.Functions.BoxedFree(GeolocationPosition.GetGType(), handle);
        return true;
    }
}
