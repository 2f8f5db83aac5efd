/*
 * A counted array of attributes: rgAttr points at cAttr CRYPT_ATTRIBUTE entries, so any index at
 * or past cAttr reads outside the array.
 */
namespace Windows.Win32.Security.Cryptography;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct CRYPT_ATTRIBUTES
{
    /// <include file='BrareRio.xml' path='doc/member[@name="CRYPT_ATTRIBUTES.cAttr"]/*' />
    public uint cAttr;

    /// <include file='BrareRio.xml' path='doc/member[@name="CRYPT_ATTRIBUTES.rgAttr"]/*' />
    public CRYPT_ATTRIBUTE* rgAttr;
}
