/*
 * A general length-and-pointer byte blob, reused here for serial numbers, names, extension values,
 * parameters and subject identifiers; pbData spans exactly cbData bytes.
 */
namespace Windows.Win32.Security.Cryptography;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct CRYPT_INTEGER_BLOB
{
    /// <include file='BrareRio.xml' path='doc/member[@name="CRYPT_INTEGER_BLOB.cbData"]/*' />
    public uint cbData;

    /// <include file='BrareRio.xml' path='doc/member[@name="CRYPT_INTEGER_BLOB.pbData"]/*' />
    public byte* pbData;
}
