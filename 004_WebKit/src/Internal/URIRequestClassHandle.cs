using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a URIRequestClass struct; equal handles point at the same memory.
/// </summary>
public abstract class URIRequestClassHandle : SafeHandle
{
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected URIRequestClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    public override bool Equals(object? obj) => obj is URIRequestClassHandle other && handle.Equals(other.handle);

    public override int GetHashCode() => handle.GetHashCode();
}

public class URIRequestClassUnownedHandle : URIRequestClassHandle
{
    public URIRequestClassUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Copies the struct into a new GLib block owned by the result.
    /// </summary>
    public URIRequestClassOwnedHandle Copy() => new(GLib.Functions.Memdup2(handle, (nuint) Marshal.SizeOf<URIRequestClassData>()));

    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class URIRequestClassOwnedHandle : URIRequestClassHandle
{
    public URIRequestClassOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Allocates a zeroed struct.
    /// </summary>
    public static URIRequestClassOwnedHandle Create()
    {
        var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf<URIRequestClassData>());
        Marshal.StructureToPtr(new URIRequestClassData(), ptr, false);
        return new URIRequestClassOwnedHandle(ptr);
    }

    protected override bool ReleaseHandle()
    {
        GLib.Functions.Free(handle);
        return true;
    }
}
