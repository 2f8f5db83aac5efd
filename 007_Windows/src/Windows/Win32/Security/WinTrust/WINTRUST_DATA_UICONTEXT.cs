using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Windows.Win32.Security.WinTrust;

/// <summary>Specifies whether to default to the wintrust action, WINTRUST_ACTION_GENERIC_VERIFY_V2 or the driver action, <c>WINTRUST_ACTION_DRIVER_ACTION_VERIFY</c>.</summary>
/// <remarks>
/// <para><see href="https://learn.microsoft.com/windows/win32/api/wintrust/ns-wintrust-wintrust_data">Learn more about this API from learn.microsoft.com</see>.</para>
/// </remarks>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal enum WINTRUST_DATA_UICONTEXT : uint
{
    /// <summary>The wintrust action, WINTRUST_ACTION_GENERIC_VERIFY_V2.</summary>
    WTD_UICONTEXT_EXECUTE = 0x00000000,
    /// <summary>The driver action, WINTRUST_ACTION_DRIVER_ACTION_VERIFY.</summary>
    WTD_UICONTEXT_INSTALL = 0x00000001,
}
