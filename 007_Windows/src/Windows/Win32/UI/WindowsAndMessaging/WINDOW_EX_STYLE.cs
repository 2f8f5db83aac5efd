/*
 * Extended styles for CreateWindowEx; WS_EX_TOOLWINDOW | WS_EX_NOACTIVATE combines to 0x08000080.
 */
namespace Windows.Win32.UI.WindowsAndMessaging;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Flags]
internal enum WINDOW_EX_STYLE : uint
{
    WS_EX_TOOLWINDOW = 0x00000080,

    WS_EX_NOACTIVATE = 0x08000000,
}
