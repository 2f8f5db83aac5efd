/*
 * Metric indexes for GetSystemMetricsForDpi: width and height of large and small icons.
 */
namespace Windows.Win32.UI.WindowsAndMessaging;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal enum SYSTEM_METRICS_INDEX : int
{
    SM_CXICON = 11,

    SM_CYICON = 12,

    SM_CXSMICON = 49,

    SM_CYSMICON = 50,
}
