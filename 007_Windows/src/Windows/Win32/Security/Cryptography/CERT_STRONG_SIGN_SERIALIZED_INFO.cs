/*
 * Serialized strong-signature policy: flags that turn on CRL or OCSP checking, plus two
 * wide-string pointers giving the allowed signature-hash algorithms and the minimum public-key bit
 * lengths as text.
 */
using Windows.Win32.Foundation;

namespace Windows.Win32.Security.Cryptography;

/// <summary>
/// Both strings are raw pointers that this struct neither copies nor frees.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct CERT_STRONG_SIGN_SERIALIZED_INFO
{
    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_STRONG_SIGN_SERIALIZED_INFO.dwFlags"]/*' />
    public CERT_STRONG_SIGN_FLAGS dwFlags;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_STRONG_SIGN_SERIALIZED_INFO.pwszCNGSignHashAlgids"]/*' />
    public PWSTR pwszCNGSignHashAlgids;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_STRONG_SIGN_SERIALIZED_INFO.pwszCNGPubKeyMinBitLengths"]/*' />
    public PWSTR pwszCNGPubKeyMinBitLengths;
}
