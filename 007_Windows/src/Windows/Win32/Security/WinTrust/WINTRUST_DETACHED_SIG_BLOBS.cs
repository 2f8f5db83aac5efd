/*
 * Holds a detached signature and its content in memory: cbContentObject bytes at pbContentObject
 * and cbSignatureObject bytes at pbSignatureObject.
 */
namespace Windows.Win32.Security.WinTrust;

/// <summary>
/// The content length is a 64-bit long while the signature length is a 32-bit uint, so only the
/// content length can exceed 4 GB.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct WINTRUST_DETACHED_SIG_BLOBS
{
    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DETACHED_SIG_BLOBS.cbContentObject"]/*' />
    public long cbContentObject;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DETACHED_SIG_BLOBS.pbContentObject"]/*' />
    public byte* pbContentObject;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DETACHED_SIG_BLOBS.cbSignatureObject"]/*' />
    public uint cbSignatureObject;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DETACHED_SIG_BLOBS.pbSignatureObject"]/*' />
    public byte* pbSignatureObject;
}
