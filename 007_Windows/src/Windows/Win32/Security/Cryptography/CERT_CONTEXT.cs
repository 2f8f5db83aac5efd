/*
 * Mirrors the native certificate context: pbCertEncoded points at cbCertEncoded bytes of the
 * encoded certificate, pCertInfo at its decoded CERT_INFO, and hCertStore holds the store handle.
 */
namespace Windows.Win32.Security.Cryptography;

/// <summary>
/// Every member is a raw pointer or handle that copies no data, so each is valid only while the
/// native context it came from lives.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct CERT_CONTEXT
{
    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_CONTEXT.dwCertEncodingType"]/*' />
    public CERT_QUERY_ENCODING_TYPE dwCertEncodingType;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_CONTEXT.pbCertEncoded"]/*' />
    public byte* pbCertEncoded;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_CONTEXT.cbCertEncoded"]/*' />
    public uint cbCertEncoded;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_CONTEXT.pCertInfo"]/*' />
    public CERT_INFO* pCertInfo;

    /// <include file='BrareRio.xml' path='doc/member[@name="CERT_CONTEXT.hCertStore"]/*' />
    public HCERTSTORE hCertStore;
}
