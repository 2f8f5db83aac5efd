using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a boxed SecurityOrigin. Copies go through the boxed type, so they outlive this handle.
/// </summary>
public abstract class SecurityOriginHandle : SafeHandle, IEquatable<SecurityOriginHandle>
{
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected SecurityOriginHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    public SecurityOriginOwnedHandle OwnedCopy() => new(GObject.Internal.Functions.BoxedCopy(SecurityOrigin.GetGType(), handle));

    public SecurityOriginUnownedHandle UnownedCopy() => new(GObject.Internal.Functions.BoxedCopy(SecurityOrigin.GetGType(), handle));

    public bool Equals(SecurityOriginHandle? other) => other is not null && handle.Equals(other.handle);

    public override bool Equals(object? obj) => obj is SecurityOriginHandle other && Equals(other);

    public override int GetHashCode() => handle.GetHashCode();
}

public class SecurityOriginUnownedHandle : SecurityOriginHandle
{
    private static SecurityOriginUnownedHandle? nullHandle;
    public static SecurityOriginUnownedHandle NullHandle => nullHandle ??= new SecurityOriginUnownedHandle();

    internal SecurityOriginUnownedHandle() : base(false)
    {
    }

    public SecurityOriginUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class SecurityOriginOwnedHandle : SecurityOriginHandle
{
    internal SecurityOriginOwnedHandle() : base(true)
    {
    }

    public SecurityOriginOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Takes a copy of ptr; the caller keeps its own reference.
    /// </summary>
    public static SecurityOriginOwnedHandle FromUnowned(IntPtr ptr) => new(GObject.Internal.Functions.BoxedCopy(SecurityOrigin.GetGType(), ptr));

    /// <summary>
    /// The native size of the record is not known, so no pressure is added.
    /// </summary>
    internal void SetMemoryPressure()
    {
    }

    protected override bool ReleaseHandle()
    {
        GObject.Internal.Functions.BoxedFree(SecurityOrigin.GetGType(), handle);
        return true;
    }
}
