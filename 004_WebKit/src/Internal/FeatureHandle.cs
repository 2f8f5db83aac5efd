using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a boxed Feature. Copies go through the boxed type, so they outlive this handle.
/// </summary>
public abstract class FeatureHandle : SafeHandle, IEquatable<FeatureHandle>
{
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected FeatureHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    public FeatureOwnedHandle OwnedCopy() => new(GObject.Internal.Functions.BoxedCopy(Feature.GetGType(), handle));

    public FeatureUnownedHandle UnownedCopy() => new(GObject.Internal.Functions.BoxedCopy(Feature.GetGType(), handle));

    public bool Equals(FeatureHandle? other) => other is not null && handle.Equals(other.handle);

    public override bool Equals(object? obj) => obj is FeatureHandle other && Equals(other);

    public override int GetHashCode() => handle.GetHashCode();
}

public class FeatureUnownedHandle : FeatureHandle
{
    private static FeatureUnownedHandle? nullHandle;
    public static FeatureUnownedHandle NullHandle => nullHandle ??= new FeatureUnownedHandle();

    internal FeatureUnownedHandle() : base(false)
    {
    }

    public FeatureUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class FeatureOwnedHandle : FeatureHandle
{
    internal FeatureOwnedHandle() : base(true)
    {
    }

    public FeatureOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Takes a copy of ptr; the caller keeps its own reference.
    /// </summary>
    public static FeatureOwnedHandle FromUnowned(IntPtr ptr) => new(GObject.Internal.Functions.BoxedCopy(Feature.GetGType(), ptr));

    /// <summary>
    /// The native size of the record is not known, so no pressure is added.
    /// </summary>
    internal void SetMemoryPressure()
    {
    }

    protected override bool ReleaseHandle()
    {
        GObject.Internal.Functions.BoxedFree(Feature.GetGType(), handle);
        return true;
    }
}
