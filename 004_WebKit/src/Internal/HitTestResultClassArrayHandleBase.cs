/*
 * Base SafeHandle for arrays of hit test result class data.
 */
using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

public abstract class HitTestResultClassArrayHandle : SafeHandle
{
    /// <summary>
    /// A null pointer counts as invalid.
    /// </summary>
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected HitTestResultClassArrayHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }
}
