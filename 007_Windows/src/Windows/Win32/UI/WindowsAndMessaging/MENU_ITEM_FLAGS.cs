/*
 * AppendMenu item flags; MF_BYCOMMAND and MF_STRING are both 0, so OR-ing them in changes nothing.
 */
namespace Windows.Win32.UI.WindowsAndMessaging;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Flags]
internal enum MENU_ITEM_FLAGS : uint
{
    MF_BYCOMMAND = 0x00000000,

    MF_STRING = 0x00000000,

    MF_GRAYED = 0x00000001,

    MF_SEPARATOR = 0x00000800,
}
