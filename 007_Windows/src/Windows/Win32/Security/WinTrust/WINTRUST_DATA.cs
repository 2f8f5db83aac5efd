/*
 * Central argument block for a WinTrust verification. dwUnionChoice says which subject pointer in
 * the union is live, and dwUIChoice and dwUIContext govern prompting. fdwRevocationChecks and
 * dwProvFlags govern revocation and policy, and dwStateAction with hWVTStateData carries state
 * between calls. Per the action enum's own notes, a WTD_STATEACTION_VERIFY call fills
 * hWVTStateData, and the same struct with that handle must be passed again with
 * WTD_STATEACTION_CLOSE to release it.
 */
using System.Runtime.InteropServices;

using Windows.Win32.Foundation;

namespace Windows.Win32.Security.WinTrust;

/// <summary>
/// Fields stay in native order. Because the struct holds pointers and a pointer-wide union, its
/// size differs between 32-bit and 64-bit processes, so cbStruct must come from sizeof at run time.
/// A constant taken from one bitness would be wrong in the other.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct WINTRUST_DATA
{
    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.cbStruct"]/*' />
    public uint cbStruct;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.pPolicyCallbackData"]/*' />
    public void* pPolicyCallbackData;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.pSIPClientData"]/*' />
    public void* pSIPClientData;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.dwUIChoice"]/*' />
    public WINTRUST_DATA_UICHOICE dwUIChoice;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.fdwRevocationChecks"]/*' />
    public WINTRUST_DATA_REVOCATION_CHECKS fdwRevocationChecks;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.dwUnionChoice"]/*' />
    public WINTRUST_DATA_UNION_CHOICE dwUnionChoice;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.Anonymous"]/*' />
    public _Anonymous_e__Union Anonymous;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.dwStateAction"]/*' />
    public WINTRUST_DATA_STATE_ACTION dwStateAction;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.hWVTStateData"]/*' />
    public HANDLE hWVTStateData;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.pwszURLReference"]/*' />
    public PWSTR pwszURLReference;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.dwProvFlags"]/*' />
    public WINTRUST_DATA_PROVIDER_FLAGS dwProvFlags;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.dwUIContext"]/*' />
    public WINTRUST_DATA_UICONTEXT dwUIContext;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.pSignatureSettings"]/*' />
    public WINTRUST_SIGNATURE_SETTINGS* pSignatureSettings;

    /// <summary>
    /// Six pointers share offset 0, so the union is one pointer wide and holds exactly one subject,
    /// chosen by dwUnionChoice. For example, WTD_CHOICE_FILE (1) means pFile and WTD_CHOICE_CERT
    /// (5) means pCert. Assigning another member overwrites the earlier one.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
    internal unsafe struct _Anonymous_e__Union
    {
        /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.Anonymous.pFile"]/*' />
        [FieldOffset(0)]
        public WINTRUST_FILE_INFO* pFile;

        /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.Anonymous.pCatalog"]/*' />
        [FieldOffset(0)]
        public WINTRUST_CATALOG_INFO* pCatalog;

        /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.Anonymous.pBlob"]/*' />
        [FieldOffset(0)]
        public WINTRUST_BLOB_INFO* pBlob;

        /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.Anonymous.pSgnr"]/*' />
        [FieldOffset(0)]
        public WINTRUST_SGNR_INFO* pSgnr;

        /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.Anonymous.pCert"]/*' />
        [FieldOffset(0)]
        public WINTRUST_CERT_INFO* pCert;

        /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DATA.Anonymous.pDetachedSig"]/*' />
        [FieldOffset(0)]
        public WINTRUST_DETACHED_SIG_INFO* pDetachedSig;
    }
}
