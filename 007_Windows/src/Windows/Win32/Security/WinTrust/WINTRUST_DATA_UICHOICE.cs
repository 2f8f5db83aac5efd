using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Windows.Win32.Security.WinTrust;

/// <summary>Specifies how much UI is displayed while performing the trust action.</summary>
/// <remarks>
/// <para><see href="https://learn.microsoft.com/windows/win32/api/wintrust/ne-wintrust-wintrust_data_flags">Learn more about this API from learn.microsoft.com</see>.</para>
/// </remarks>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal enum WINTRUST_DATA_UICHOICE : uint
{
    /// <summary>Display all user interface (UI).</summary>
    WTD_UI_ALL = 0x00000001,
    /// <summary>No UI.</summary>
    WTD_UI_NONE = 0x00000002,
    /// <summary>
    /// Suppresses the UI only when verification fails.
    /// </summary>
    WTD_UI_NOBAD = 0x00000003,
    /// <summary>
    /// Suppresses the UI only when verification succeeds.
    /// </summary>
    WTD_UI_NOGOOD = 0x00000004,
}
