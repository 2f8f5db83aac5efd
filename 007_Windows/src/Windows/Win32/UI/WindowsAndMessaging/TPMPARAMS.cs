/*
 * Optional TrackPopupMenuEx argument giving a screen rectangle the menu avoids; cbSize must be
 * set.
 */
using Windows.Win32.Foundation;

namespace Windows.Win32.UI.WindowsAndMessaging;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal partial struct TPMPARAMS
{
    public uint cbSize;

    public RECT rcExclude;
}
