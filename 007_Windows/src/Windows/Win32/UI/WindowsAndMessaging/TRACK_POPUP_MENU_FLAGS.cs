/*
 * Bits for the uint uFlags of TrackPopupMenuEx; TPM_LEFTALIGN is 0, so TPM_RIGHTBUTTON |
 * TPM_RETURNCMD equals 0x102.
 */
namespace Windows.Win32.UI.WindowsAndMessaging;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Flags]
internal enum TRACK_POPUP_MENU_FLAGS : uint
{
    TPM_LEFTALIGN = 0x00000000,

    TPM_RIGHTBUTTON = 0x00000002,

    TPM_RETURNCMD = 0x00000100,
}
