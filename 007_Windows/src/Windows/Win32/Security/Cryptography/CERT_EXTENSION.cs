/*
 * Interop layout of one certificate extension: an OID as an ANSI string pointer, a critical flag
 * as a Win32 BOOL, and the encoded value as a length-and-pointer blob.
 */
using Windows.Win32.Foundation;

namespace Windows.Win32.Security.Cryptography;

/// <summary>
/// Sequential layout maps fields by position, so their order must match the native struct.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal struct CERT_EXTENSION
{
    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_EXTENSION.pszObjId"]/*' />
    public PSTR pszObjId;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_EXTENSION.fCritical"]/*' />
    public BOOL fCritical;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_EXTENSION.Value"]/*' />
    public CRYPT_INTEGER_BLOB Value;
}
