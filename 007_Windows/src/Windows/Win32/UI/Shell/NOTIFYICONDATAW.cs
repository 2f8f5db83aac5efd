/*
 * Describes one notification-area icon for Shell_NotifyIcon: hWnd and uID, or guidItem, identify
 * it, uFlags names which of the other fields are valid, and the fixed-size text buffers are held
 * inside the struct instead of being pointed to. cbSize must hold the struct's size before the
 * call.
 */
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Windows.Win32.UI.Shell;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal partial struct NOTIFYICONDATAW
{
    public uint cbSize;

    public HWND hWnd;

    public uint uID;

    public NOTIFY_ICON_DATA_FLAGS uFlags;

    /// <summary>
    /// Message sent to hWnd for mouse events on the icon when NIF_MESSAGE is set, e.g. a number
    /// from WM_APP upward.
    /// </summary>
    public uint uCallbackMessage;

    public HICON hIcon;

    public __char_128 szTip;

    public uint dwState;

    public uint dwStateMask;

    public __char_256 szInfo;

    /// <summary>
    /// uTimeout and uVersion share the same four bytes, so setting one overwrites the other;
    /// NIM_SETVERSION reads it as uVersion.
    /// </summary>
    public _Anonymous_e__Union Anonymous;

    public __char_64 szInfoTitle;

    public uint dwInfoFlags;

    public global::System.Guid guidItem;

    public HICON hBalloonIcon;

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
    [StructLayout(LayoutKind.Explicit)]
    internal partial struct _Anonymous_e__Union
    {
        [FieldOffset(0)]
        public uint uTimeout;

        [FieldOffset(0)]
        public uint uVersion;
    }

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
    [global::System.Runtime.CompilerServices.InlineArray(128)]
    internal partial struct __char_128
    {
        private char _0;

        /// <summary>
        /// The length 128 must match the InlineArray size; tip text must end in a null character,
        /// so at most 127 characters fit.
        /// </summary>
        internal global::System.Span<char> AsSpan() => global::System.Runtime.InteropServices.MemoryMarshal.CreateSpan(ref this._0, 128);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
    [global::System.Runtime.CompilerServices.InlineArray(256)]
    internal partial struct __char_256
    {
        private char _0;

        internal global::System.Span<char> AsSpan() => global::System.Runtime.InteropServices.MemoryMarshal.CreateSpan(ref this._0, 256);
    }

    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
    [global::System.Runtime.CompilerServices.InlineArray(64)]
    internal partial struct __char_64
    {
        private char _0;

        internal global::System.Span<char> AsSpan() => global::System.Runtime.InteropServices.MemoryMarshal.CreateSpan(ref this._0, 64);
    }
}
