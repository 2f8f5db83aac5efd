/*
 * Names an algorithm by an ANSI OID string pointer and carries its encoded parameters as a byte
 * blob; CERT_PUBLIC_KEY_INFO and CERT_INFO embed it by value.
 */
using Windows.Win32.Foundation;

namespace Windows.Win32.Security.Cryptography;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal struct CRYPT_ALGORITHM_IDENTIFIER
{
    /// <include file='BrareRio.xml' path='doc/member[@name="CRYPT_ALGORITHM_IDENTIFIER.pszObjId"]/*' />
    public PSTR pszObjId;

    /// <include file='BrareRio.xml' path='doc/member[@name="CRYPT_ALGORITHM_IDENTIFIER.Parameters"]/*' />
    public CRYPT_INTEGER_BLOB Parameters;
}
