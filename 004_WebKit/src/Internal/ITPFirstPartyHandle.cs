using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a boxed ITPFirstParty. Copies go through the boxed type, so they outlive this handle.
/// </summary>
public abstract class ITPFirstPartyHandle : SafeHandle, IEquatable<ITPFirstPartyHandle>
{
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected ITPFirstPartyHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    public ITPFirstPartyOwnedHandle OwnedCopy() => new(GObject.Internal.Functions.BoxedCopy(ITPFirstParty.GetGType(), handle));

    public ITPFirstPartyUnownedHandle UnownedCopy() => new(GObject.Internal.Functions.BoxedCopy(ITPFirstParty.GetGType(), handle));

    public bool Equals(ITPFirstPartyHandle? other) => other is not null && handle.Equals(other.handle);

    public override bool Equals(object? obj) => obj is ITPFirstPartyHandle other && Equals(other);

    public override int GetHashCode() => handle.GetHashCode();
}

public class ITPFirstPartyUnownedHandle : ITPFirstPartyHandle
{
    private static ITPFirstPartyUnownedHandle? nullHandle;
    public static ITPFirstPartyUnownedHandle NullHandle => nullHandle ??= new ITPFirstPartyUnownedHandle();

    internal ITPFirstPartyUnownedHandle() : base(false)
    {
    }

    public ITPFirstPartyUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class ITPFirstPartyOwnedHandle : ITPFirstPartyHandle
{
    internal ITPFirstPartyOwnedHandle() : base(true)
    {
    }

    public ITPFirstPartyOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Takes a copy of ptr; the caller keeps its own reference.
    /// </summary>
    public static ITPFirstPartyOwnedHandle FromUnowned(IntPtr ptr) => new(GObject.Internal.Functions.BoxedCopy(ITPFirstParty.GetGType(), ptr));

    /// <summary>
    /// The native size of the record is not known, so no pressure is added.
    /// </summary>
    internal void SetMemoryPressure()
    {
    }

    protected override bool ReleaseHandle()
    {
        GObject.Internal.Functions.BoxedFree(ITPFirstParty.GetGType(), handle);
        return true;
    }
}
