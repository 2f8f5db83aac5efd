namespace Windows.Win32.UI.WindowsAndMessaging;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Flags]
internal enum WNDCLASS_STYLES : uint
{
    /// <summary>
    /// CS_VREDRAW redraws the whole window when its height changes, CS_HREDRAW when its width does.
    /// </summary>
    CS_VREDRAW = 0x00000001,

    CS_HREDRAW = 0x00000002,
}
