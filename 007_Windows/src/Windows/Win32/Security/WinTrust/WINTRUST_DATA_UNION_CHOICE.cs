using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Windows.Win32.Security.WinTrust;

/// <summary>Specifies the type of subject to be verified.</summary>
/// <remarks>
/// <para><see href="https://learn.microsoft.com/windows/win32/api/wintrust/ne-wintrust-wintrust_data_flags">Learn more about this API from learn.microsoft.com</see>.</para>
/// </remarks>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal enum WINTRUST_DATA_UNION_CHOICE : uint
{
    /// <summary>The <c>pFile</c> member must reference a valid <c>WINTRUST_FILE_INFO</c> structure.</summary>
    WTD_CHOICE_FILE = 0x00000001,
    /// <summary>The <c>pCatalog</c> member must reference a valid <c>WINTRUST_CATALOG_INFO</c> structure.</summary>
    WTD_CHOICE_CATALOG = 0x00000002,
    /// <summary>The <c>pBlob</c> member must reference a valid <c>WINTRUST_BLOB_INFO</c> structure.</summary>
    WTD_CHOICE_BLOB = 0x00000003,
    /// <summary>The <c>pSgnr</c> member must reference a valid <c>WINTRUST_SGNR_INFO</c> structure.</summary>
    WTD_CHOICE_SIGNER = 0x00000004,
    /// <summary>The <c>pCert</c> member must reference a valid <c>WINTRUST_CERT_INFO</c> structure.</summary>
    WTD_CHOICE_CERT = 0x00000005,
}
