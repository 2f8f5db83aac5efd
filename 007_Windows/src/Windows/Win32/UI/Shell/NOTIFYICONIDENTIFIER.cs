/*
 * Names an icon for Shell_NotifyIconGetRect by hWnd and uID or by guidItem; cbSize must be set.
 */
using Windows.Win32.Foundation;

namespace Windows.Win32.UI.Shell;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal partial struct NOTIFYICONIDENTIFIER
{
    public uint cbSize;

    public HWND hWnd;

    public uint uID;

    public global::System.Guid guidItem;
}
