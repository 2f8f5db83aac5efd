using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Windows.Win32.Security.WinTrust;

/// <summary>Specifies whether verification should make processing decisions or create/release a verification state structure.</summary>
/// <remarks>
/// <para><see href="https://learn.microsoft.com/windows/win32/api/wintrust/ne-wintrust-wintrust_data_action">Learn more about this API from learn.microsoft.com</see>.</para>
/// </remarks>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal enum WINTRUST_DATA_STATE_ACTION : uint
{
    /// <summary>Verify the subject by using default procedures. The trust provider performs basic provider verifications and then returns, without the need for follow-up calls and without creating the <c>hWVTStateData</c> structure.</summary>
    WTD_STATEACTION_IGNORE = 0x00000000,
    /// <summary>Verify the subject by using advanced processing. The trust provider performs basic provider verification but also performs additional processing (such as allocation of memory and creation of data to place in <c>hwvtStateData</c> in the <c>WINTRUST_DATA</c> structure). Later calls (which must include the data set here in <c>hwvtStateData</c>) are expected to perform more provider-specific processing and allocate additional data in <c>hwvtStateData</c>, where it is referred to henceforward as the <c>state data</c>.</summary>
    WTD_STATEACTION_VERIFY = 0x00000001,
    /// <summary>Release the state data allocated by <c>WINTRUST_ACTION_GENERIC_VERIFY_V2</c>.</summary>
    WTD_STATEACTION_CLOSE = 0x00000002,
    /// <summary>If the calling application supports the trust provider cache, the function places the trust provider cache in the state data referenced by the <c>hWVTStateData</c> member of <c>WINTRUST_DATA</c>. Then, when you do the final call to <see href="https://learn.microsoft.com/windows/desktop/api/Wintrust/nf-wintrust-winverifytrust">WinVerifyTrust</see> with <c>WTD_STATEACTION_CLOSE</c>, the trust provider writes the cache into the registry, which ensures the caching of session resurrection data.</summary>
    WTD_STATEACTION_AUTO_CACHE = 0x00000003,
    /// <summary>Clears the trust provider cache set by <c>WTD_STATEACTION_AUTO_CACHE</c>. If WTD_STATEACTION_AUTO_CACHE is not used, this function has no effect.</summary>
    /// <remarks>
    /// <para>This action occurs at the beginning of the verification action function (before any processing is done, beginning with session resurrection).</para>
    /// </remarks>
    WTD_STATEACTION_AUTO_CACHE_FLUSH = 0x00000004,
}
