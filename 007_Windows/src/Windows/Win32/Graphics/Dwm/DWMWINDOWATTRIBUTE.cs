/*
 * Attribute numbers for DwmSetWindowAttribute, each choosing which window setting the passed value
 * changes.
 */
namespace Windows.Win32.Graphics.Dwm;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal enum DWMWINDOWATTRIBUTE : int
{
    DWMWA_NCRENDERING_ENABLED = 1,

    DWMWA_USE_IMMERSIVE_DARK_MODE = 20,

    DWMWA_CAPTION_COLOR = 35,
}
