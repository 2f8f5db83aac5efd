using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

public class PermissionStateQueryUnownedHandle : PermissionStateQueryHandle
{
    private static PermissionStateQueryUnownedHandle? nullHandle;
    public static PermissionStateQueryUnownedHandle NullHandle => nullHandle ??= new PermissionStateQueryUnownedHandle();

    internal PermissionStateQueryUnownedHandle() : base(false)
    {
    }

    public PermissionStateQueryUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class PermissionStateQueryOwnedHandle : PermissionStateQueryHandle
{
    internal PermissionStateQueryOwnedHandle() : base(true)
    {
    }

    public PermissionStateQueryOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Takes a copy of ptr; the caller keeps its own reference.
    /// </summary>
    public static PermissionStateQueryOwnedHandle FromUnowned(IntPtr ptr) => new(GObject.Internal.Functions.BoxedCopy(PermissionStateQuery.GetGType(), ptr));

    /// <summary>
    /// The native size of the record is not known, so no pressure is added.
    /// </summary>
    internal void SetMemoryPressure()
    {
    }

    protected override bool ReleaseHandle()
    {
        GObject.Internal.Functions.BoxedFree(PermissionStateQuery.GetGType(), handle);
        return true;
    }
}
