/*
 * Bit flags for dwProvFlags. Each value is a distinct power of two, so they combine with OR; for
 * example, WTD_REVOCATION_CHECK_CHAIN_EXCLUDE_ROOT (0x80) OR WTD_CACHE_ONLY_URL_RETRIEVAL (0x1000)
 * gives 0x1080.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Windows.Win32.Security.WinTrust;

/// <summary>Provider flags used when verifying a trust operation.</summary>
/// <remarks>
/// <para><see href="https://learn.microsoft.com/windows/win32/api/wintrust/ns-wintrust-wintrust_data">Learn more about this API from learn.microsoft.com</see>.</para>
/// </remarks>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Flags]
internal enum WINTRUST_DATA_PROVIDER_FLAGS : uint
{
    WTD_USE_IE4_TRUST_FLAG = 0x00000001,

    WTD_NO_IE4_CHAIN_FLAG = 0x00000002,

    WTD_NO_POLICY_USAGE_FLAG = 0x00000004,

    /// <summary>
    /// Bit 0x8 is not defined; the values jump from 0x4 to 0x10, and the four revocation scopes
    /// take 0x10 through 0x80.
    /// </summary>
    WTD_REVOCATION_CHECK_NONE = 0x00000010,

    WTD_REVOCATION_CHECK_END_CERT = 0x00000020,

    WTD_REVOCATION_CHECK_CHAIN = 0x00000040,

    WTD_REVOCATION_CHECK_CHAIN_EXCLUDE_ROOT = 0x00000080,

    WTD_SAFER_FLAG = 0x00000100,

    WTD_HASH_ONLY_FLAG = 0x00000200,

    WTD_USE_DEFAULT_OSVER_CHECK = 0x00000400,

    WTD_LIFETIME_SIGNING_FLAG = 0x00000800,

    WTD_CACHE_ONLY_URL_RETRIEVAL = 0x00001000,

    WTD_DISABLE_MD2_MD4 = 0x00002000,

    WTD_MOTW = 0x00004000,
}
