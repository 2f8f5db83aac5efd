/*
 * Kind of image LoadImage loads; the returned handle is cast to the matching handle type.
 */
namespace Windows.Win32.UI.WindowsAndMessaging;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal enum GDI_IMAGE_TYPE : uint
{
    IMAGE_BITMAP = 0U,

    IMAGE_CURSOR = 2U,

    IMAGE_ICON = 1U,
}
