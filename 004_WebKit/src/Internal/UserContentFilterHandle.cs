using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a boxed UserContentFilter. Copies go through the boxed type, so they outlive this handle.
/// </summary>
public abstract class UserContentFilterHandle : SafeHandle, IEquatable<UserContentFilterHandle>
{
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected UserContentFilterHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    public UserContentFilterOwnedHandle OwnedCopy() => new(GObject.Internal.Functions.BoxedCopy(UserContentFilter.GetGType(), handle));

    public UserContentFilterUnownedHandle UnownedCopy() => new(GObject.Internal.Functions.BoxedCopy(UserContentFilter.GetGType(), handle));

    public bool Equals(UserContentFilterHandle? other) => other is not null && handle.Equals(other.handle);

    public override bool Equals(object? obj) => obj is UserContentFilterHandle other && Equals(other);

    public override int GetHashCode() => handle.GetHashCode();
}

public class UserContentFilterUnownedHandle : UserContentFilterHandle
{
    private static UserContentFilterUnownedHandle? nullHandle;
    public static UserContentFilterUnownedHandle NullHandle => nullHandle ??= new UserContentFilterUnownedHandle();

    internal UserContentFilterUnownedHandle() : base(false)
    {
    }

    public UserContentFilterUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class UserContentFilterOwnedHandle : UserContentFilterHandle
{
    internal UserContentFilterOwnedHandle() : base(true)
    {
    }

    public UserContentFilterOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Takes a copy of ptr; the caller keeps its own reference.
    /// </summary>
    public static UserContentFilterOwnedHandle FromUnowned(IntPtr ptr) => new(GObject.Internal.Functions.BoxedCopy(UserContentFilter.GetGType(), ptr));

    /// <summary>
    /// The native size of the record is not known, so no pressure is added.
    /// </summary>
    internal void SetMemoryPressure()
    {
    }

    protected override bool ReleaseHandle()
    {
        GObject.Internal.Functions.BoxedFree(UserContentFilter.GetGType(), handle);
        return true;
    }
}
