using System.Runtime.InteropServices.ComTypes;

namespace Windows.Win32.Security.Cryptography;

/// <summary>
/// Decoded certificate fields. NotBefore and NotAfter are FILETIME values, in 100-nanosecond ticks
/// since 1601 UTC. rgExtension points to cExtension entries and is empty when the count is zero.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct CERT_INFO
{
    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_INFO.dwVersion"]/*' />
    public uint dwVersion;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_INFO.SerialNumber"]/*' />
    public CRYPT_INTEGER_BLOB SerialNumber;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_INFO.SignatureAlgorithm"]/*' />
    public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_INFO.Issuer"]/*' />
    public CRYPT_INTEGER_BLOB Issuer;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_INFO.NotBefore"]/*' />
    public FILETIME NotBefore;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_INFO.NotAfter"]/*' />
    public FILETIME NotAfter;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_INFO.Subject"]/*' />
    public CRYPT_INTEGER_BLOB Subject;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_INFO.SubjectPublicKeyInfo"]/*' />
    public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_INFO.IssuerUniqueId"]/*' />
    public CRYPT_BIT_BLOB IssuerUniqueId;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_INFO.SubjectUniqueId"]/*' />
    public CRYPT_BIT_BLOB SubjectUniqueId;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_INFO.cExtension"]/*' />
    public uint cExtension;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_INFO.rgExtension"]/*' />
    public CERT_EXTENSION* rgExtension;
}
