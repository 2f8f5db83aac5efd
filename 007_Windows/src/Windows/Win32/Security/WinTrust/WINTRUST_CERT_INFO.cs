/*
 * Describes a certificate as the WinTrust subject: a display name, a pointer to its CERT_CONTEXT,
 * chStores extra store handles at pahStores, a flags word, and a pointer to a verification time.
 * WINTRUST_DATA selects it in its union with WTD_CHOICE_CERT.
 */
using System.Runtime.InteropServices.ComTypes;

using Windows.Win32.Foundation;
using Windows.Win32.Security.Cryptography;

namespace Windows.Win32.Security.WinTrust;

/// <summary>
/// psftVerifyAsOf is a FILETIME pointer rather than a value, so a null pointer and a pointer to a
/// time are separate inputs. pahStores must hold chStores handles.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct WINTRUST_CERT_INFO
{
    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CERT_INFO.cbStruct"]/*' />
    public uint cbStruct;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CERT_INFO.pcwszDisplayName"]/*' />
    public PCWSTR pcwszDisplayName;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CERT_INFO.psCertContext"]/*' />
    public CERT_CONTEXT* psCertContext;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CERT_INFO.chStores"]/*' />
    public uint chStores;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CERT_INFO.pahStores"]/*' />
    public HCERTSTORE* pahStores;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CERT_INFO.dwFlags"]/*' />
    public uint dwFlags;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CERT_INFO.psftVerifyAsOf"]/*' />
    public FILETIME* psftVerifyAsOf;
}
