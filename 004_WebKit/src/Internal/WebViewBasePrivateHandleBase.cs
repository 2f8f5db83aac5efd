using System;
using System.Runtime.InteropServices;

namespace WebKit.Internal;

/// <summary>
/// Handle to the opaque private part of a WebViewBase; a zero pointer is invalid.
/// </summary>
public abstract class WebViewBasePrivateHandle : SafeHandle
{
    public sealed override bool IsInvalid => handle == IntPtr.Zero;

    protected WebViewBasePrivateHandle(bool ownsHandle) : base(IntPtr.Zero, ownsHandle)
    {
    }
}
