using System.Runtime.InteropServices;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Windows.Win32;

/// <summary>A menu handle that is destroyed with the handle.</summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal class DestroyMenuSafeHandle : SafeHandle
{
    /// <summary>
    /// Zero marks a menu handle that is not set.
    /// </summary>
    private static readonly nint INVALID_HANDLE_VALUE = 0;

    internal DestroyMenuSafeHandle()
        : base(INVALID_HANDLE_VALUE, true)
    {
    }

    /// <summary>
    /// With ownsHandle false, ReleaseHandle never runs and the menu outlives the handle.
    /// </summary>
    internal DestroyMenuSafeHandle(nint preexistingHandle, bool ownsHandle = true)
        : base(INVALID_HANDLE_VALUE, ownsHandle)
    {
        this.SetHandle(preexistingHandle);
    }

    public override bool IsInvalid => this.handle == INVALID_HANDLE_VALUE;

    /// <summary>
    /// DestroyMenu's result tells the runtime whether the menu was released.
    /// </summary>
    protected override bool ReleaseHandle() => PInvoke.DestroyMenu((HMENU)this.handle);
}
