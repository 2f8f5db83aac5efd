using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a URISchemeResponseClass struct; equal handles point at the same memory.
/// </summary>
public abstract class URISchemeResponseClassHandle : SafeHandle
{
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected URISchemeResponseClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    public override bool Equals(object? obj) => obj is URISchemeResponseClassHandle other && handle.Equals(other.handle);

    public override int GetHashCode() => handle.GetHashCode();
}

public class URISchemeResponseClassUnownedHandle : URISchemeResponseClassHandle
{
    public URISchemeResponseClassUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Copies the struct into a new GLib block owned by the result.
    /// </summary>
    public URISchemeResponseClassOwnedHandle Copy() => new(GLib.Functions.Memdup2(handle, (nuint) Marshal.SizeOf<URISchemeResponseClassData>()));

    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class URISchemeResponseClassOwnedHandle : URISchemeResponseClassHandle
{
    public URISchemeResponseClassOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Allocates a zeroed struct.
    /// </summary>
    public static URISchemeResponseClassOwnedHandle Create()
    {
        var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf<URISchemeResponseClassData>());
        Marshal.StructureToPtr(new URISchemeResponseClassData(), ptr, false);
        return new URISchemeResponseClassOwnedHandle(ptr);
    }

    protected override bool ReleaseHandle()
    {
        GLib.Functions.Free(handle);
        return true;
    }
}
