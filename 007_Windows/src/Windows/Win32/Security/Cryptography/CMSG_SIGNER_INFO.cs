/*
 * Describes one signer of a signed message: Issuer and SerialNumber identify the signing
 * certificate, followed by the hash algorithms, the encrypted hash and the signed and unsigned
 * attributes.
 */
namespace Windows.Win32.Security.Cryptography;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal partial struct CMSG_SIGNER_INFO
{
    public uint dwVersion;

    public CRYPT_INTEGER_BLOB Issuer;

    public CRYPT_INTEGER_BLOB SerialNumber;

    public CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;

    public CRYPT_ALGORITHM_IDENTIFIER HashEncryptionAlgorithm;

    public CRYPT_INTEGER_BLOB EncryptedHash;

    public CRYPT_ATTRIBUTES AuthAttrs;

    public CRYPT_ATTRIBUTES UnauthAttrs;
}
