using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a boxed ITPThirdParty. Copies go through the boxed type, so they outlive this handle.
/// </summary>
public abstract class ITPThirdPartyHandle : SafeHandle, IEquatable<ITPThirdPartyHandle>
{
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected ITPThirdPartyHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    public ITPThirdPartyOwnedHandle OwnedCopy() => new(GObject.Internal.Functions.BoxedCopy(ITPThirdParty.GetGType(), handle));

    public ITPThirdPartyUnownedHandle UnownedCopy() => new(GObject.Internal.Functions.BoxedCopy(ITPThirdParty.GetGType(), handle));

    public bool Equals(ITPThirdPartyHandle? other) => other is not null && handle.Equals(other.handle);

    public override bool Equals(object? obj) => obj is ITPThirdPartyHandle other && Equals(other);

    public override int GetHashCode() => handle.GetHashCode();
}

public class ITPThirdPartyUnownedHandle : ITPThirdPartyHandle
{
    private static ITPThirdPartyUnownedHandle? nullHandle;
    public static ITPThirdPartyUnownedHandle NullHandle => nullHandle ??= new ITPThirdPartyUnownedHandle();

    internal ITPThirdPartyUnownedHandle() : base(false)
    {
    }

    public ITPThirdPartyUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class ITPThirdPartyOwnedHandle : ITPThirdPartyHandle
{
    internal ITPThirdPartyOwnedHandle() : base(true)
    {
    }

    public ITPThirdPartyOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Takes a copy of ptr; the caller keeps its own reference.
    /// </summary>
    public static ITPThirdPartyOwnedHandle FromUnowned(IntPtr ptr) => new(GObject.Internal.Functions.BoxedCopy(ITPThirdParty.GetGType(), ptr));

    /// <summary>
    /// The native size of the record is not known, so no pressure is added.
    /// </summary>
    internal void SetMemoryPressure()
    {
    }

    protected override bool ReleaseHandle()
    {
        GObject.Internal.Functions.BoxedFree(ITPThirdParty.GetGType(), handle);
        return true;
    }
}
