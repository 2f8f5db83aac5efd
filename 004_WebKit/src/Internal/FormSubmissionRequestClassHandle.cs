/*
 * Wraps memory laid out as FormSubmissionRequestClassData in SafeHandles. The unowned variant only
 * borrows a pointer and can duplicate it, while the owned variant holds a GLib block it allocated
 * or was given and frees it on release.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to a FormSubmissionRequestClass struct; equal handles point at the same memory.
/// </summary>
public abstract class FormSubmissionRequestClassHandle : SafeHandle
{
    /// <summary>
    /// A zero pointer counts as invalid, so SafeHandle never releases a null block.
    /// </summary>
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected FormSubmissionRequestClassHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }

    /// <summary>
    /// Compares raw pointers only, so an owned handle and an unowned handle to the same block are
    /// equal.
    /// </summary>
    public override bool Equals(object? obj) => obj is FormSubmissionRequestClassHandle other && handle.Equals(other.handle);

    public override int GetHashCode() => handle.GetHashCode();
}

public class FormSubmissionRequestClassUnownedHandle : FormSubmissionRequestClassHandle
{
    public FormSubmissionRequestClassUnownedHandle(IntPtr ptr) : base(false)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Copies the struct into a new GLib block owned by the result.
    /// </summary>
    public FormSubmissionRequestClassOwnedHandle Copy() => new(GLib.Functions.Memdup2(handle, (nuint) Marshal.SizeOf<FormSubmissionRequestClassData>()));

    /// <summary>
    /// SafeHandle never calls this when ownsHandle is false, so the throw fires only on a direct
    /// call.
    /// </summary>
    protected override bool ReleaseHandle() => throw new Exception("UnownedHandle must not be freed");
}

public class FormSubmissionRequestClassOwnedHandle : FormSubmissionRequestClassHandle
{
    public FormSubmissionRequestClassOwnedHandle(IntPtr ptr) : base(true)
    {
        SetHandle(ptr);
    }

    /// <summary>
    /// Allocates a zeroed struct.
    /// </summary>
    public static FormSubmissionRequestClassOwnedHandle Create()
    {
        var ptr = GLib.Functions.Malloc((nuint) Marshal.SizeOf<FormSubmissionRequestClassData>());
        // Writes a default struct into the uninitialized block. The false argument is needed
        // because the block holds no old contents to free.
        Marshal.StructureToPtr(new FormSubmissionRequestClassData(), ptr, false);
        return new FormSubmissionRequestClassOwnedHandle(ptr);
    }

    protected override bool ReleaseHandle()
    {
        GLib.Functions.Free(handle);
        return true;
    }
}
