using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Windows.Win32.Security.WinTrust;

/// <summary>Specifies how (or if) a trust provider should check for certificate revocation.</summary>
/// <remarks>
/// <para><see href="https://learn.microsoft.com/windows/win32/api/wintrust/ne-wintrust-wintrust_data_flags">Learn more about this API from learn.microsoft.com</see>.</para>
/// </remarks>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal enum WINTRUST_DATA_REVOCATION_CHECKS : uint
{
    /// <summary>A trust provider should not check whether a certificate is revoked.</summary>
    WTD_REVOKE_NONE = 0x00000000,
    /// <summary>A trust provider should do a revocation check against the entire chain.</summary>
    WTD_REVOKE_WHOLECHAIN = 0x00000001,
}
