using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a boxed FeatureList. Copies go through the boxed type, so they outlive this handle.
/// </summary>
public abstract class FeatureListHandle : SafeHandle, IEquatable<FeatureListHandle>
{
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected FeatureListHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    public FeatureListOwnedHandle OwnedCopy() => new(GObject.Internal.Functions.BoxedCopy(FeatureList.GetGType(), handle));

    public FeatureListUnownedHandle UnownedCopy() => new(GObject.Internal.Functions.BoxedCopy(FeatureList.GetGType(), handle));

    public bool Equals(FeatureListHandle? other) => other is not null && handle.Equals(other.handle);

    public override bool Equals(object? obj) => obj is FeatureListHandle other && Equals(other);

    public override int GetHashCode() => handle.GetHashCode();
}

public class FeatureListUnownedHandle : FeatureListHandle
{
    private static FeatureListUnownedHandle? nullHandle;
    public static FeatureListUnownedHandle NullHandle => nullHandle ??= new FeatureListUnownedHandle();

    internal FeatureListUnownedHandle() : base(false)
    {
    }

    public FeatureListUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class FeatureListOwnedHandle : FeatureListHandle
{
    internal FeatureListOwnedHandle() : base(true)
    {
    }

    public FeatureListOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Takes a copy of ptr; the caller keeps its own reference.
    /// </summary>
    public static FeatureListOwnedHandle FromUnowned(IntPtr ptr) => new(GObject.Internal.Functions.BoxedCopy(FeatureList.GetGType(), ptr));

    /// <summary>
    /// The native size of the record is not known, so no pressure is added.
    /// </summary>
    internal void SetMemoryPressure()
    {
    }

    protected override bool ReleaseHandle()
    {
        GObject.Internal.Functions.BoxedFree(FeatureList.GetGType(), handle);
        return true;
    }
}
