/*
 * Describes a signer as the WinTrust subject: a display name, a pointer to a CMSG_SIGNER_INFO, and
 * chStores store handles at pahStores. WINTRUST_DATA selects it with WTD_CHOICE_SIGNER.
 */
using Windows.Win32.Foundation;
using Windows.Win32.Security.Cryptography;

namespace Windows.Win32.Security.WinTrust;

/// <summary>
/// pahStores points to an array, so a chStores of 2 means pahStores[0] and pahStores[1] must both
/// be readable handles.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct WINTRUST_SGNR_INFO
{
    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_SGNR_INFO.cbStruct"]/*' />
    public uint cbStruct;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_SGNR_INFO.pcwszDisplayName"]/*' />
    public PCWSTR pcwszDisplayName;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_SGNR_INFO.psSignerInfo"]/*' />
    public CMSG_SIGNER_INFO* psSignerInfo;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_SGNR_INFO.chStores"]/*' />
    public uint chStores;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_SGNR_INFO.pahStores"]/*' />
    public HCERTSTORE* pahStores;
}
