using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a FileChooserRequestClass struct; equal handles point at the same memory.
/// </summary>
public abstract class FileChooserRequestClassHandle : SafeHandle
{
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected FileChooserRequestClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    public override bool Equals(object? obj) => obj is FileChooserRequestClassHandle other && handle.Equals(other.handle);

    public override int GetHashCode() => handle.GetHashCode();
}

public class FileChooserRequestClassUnownedHandle : FileChooserRequestClassHandle
{
    public FileChooserRequestClassUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Copies the struct into a new GLib block owned by the result.
    /// </summary>
    public FileChooserRequestClassOwnedHandle Copy() => new(GLib.Functions.Memdup2(handle, (nuint) Marshal.SizeOf<FileChooserRequestClassData>()));

    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class FileChooserRequestClassOwnedHandle : FileChooserRequestClassHandle
{
    public FileChooserRequestClassOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Allocates a zeroed struct.
    /// </summary>
    public static FileChooserRequestClassOwnedHandle Create()
    {
        var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf<FileChooserRequestClassData>());
        Marshal.StructureToPtr(new FileChooserRequestClassData(), ptr, false);
        return new FileChooserRequestClassOwnedHandle(ptr);
    }

    protected override bool ReleaseHandle()
    {
        GLib.Functions.Free(handle);
        return true;
    }
}
