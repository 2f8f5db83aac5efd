/*
 * A bit string stored as bytes: cbData bytes at pbData, where the last cUnusedBits low bits of the
 * final byte are not part of the value. For example, 2 bytes with 4 unused bits give 12 bits.
 */
namespace Windows.Win32.Security.Cryptography;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct CRYPT_BIT_BLOB
{
    /// <include file='BrareRio.xml' path='doc/member[@name="CRYPT_BIT_BLOB.cbData"]/*' />
    public uint cbData;

    /// <include file='BrareRio.xml' path='doc/member[@name="CRYPT_BIT_BLOB.pbData"]/*' />
    public byte* pbData;

    /// <include file='BrareRio.xml' path='doc/member[@name="CRYPT_BIT_BLOB.cUnusedBits"]/*' />
    public uint cUnusedBits;
}
