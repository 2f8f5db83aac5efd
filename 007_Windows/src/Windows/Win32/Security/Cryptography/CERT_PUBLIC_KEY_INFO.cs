/*
 * Pairs the key's algorithm identifier with the key bits, which are held as a bit blob so that a
 * trailing partial byte can be described.
 */
namespace Windows.Win32.Security.Cryptography;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal struct CERT_PUBLIC_KEY_INFO
{
    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_PUBLIC_KEY_INFO.Algorithm"]/*' />
    public CRYPT_ALGORITHM_IDENTIFIER Algorithm;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_PUBLIC_KEY_INFO.PublicKey"]/*' />
    public CRYPT_BIT_BLOB PublicKey;
}
