/*
 * Base styles for CreateWindowEx; WS_OVERLAPPED is 0, so it adds no bits to a combination.
 */
namespace Windows.Win32.UI.WindowsAndMessaging;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Flags]
internal enum WINDOW_STYLE : uint
{
    WS_OVERLAPPED = 0x00000000,

    WS_POPUP = 0x80000000,
}
