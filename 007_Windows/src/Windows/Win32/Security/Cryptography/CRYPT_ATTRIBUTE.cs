/*
 * One attribute: an OID plus a counted array in which rgValue points at cValue consecutive blobs.
 * For example, a count of 3 means rgValue[0] through rgValue[2] are valid.
 */
using Windows.Win32.Foundation;

namespace Windows.Win32.Security.Cryptography;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct CRYPT_ATTRIBUTE
{
    /// <include file='BrareRio.xml' path='doc/member[@name="CRYPT_ATTRIBUTE.pszObjId"]/*' />
    public PSTR pszObjId;

    /// <include file='BrareRio.xml' path='doc/member[@name="CRYPT_ATTRIBUTE.cValue"]/*' />
    public uint cValue;

    /// <include file='BrareRio.xml' path='doc/member[@name="CRYPT_ATTRIBUTE.rgValue"]/*' />
    public CRYPT_INTEGER_BLOB* rgValue;
}
