using Windows.Win32.Foundation;

namespace Windows.Win32.Security.Cryptography;

/// <summary>
/// Certificate trust list context. The encoded bytes and content bytes each pair a pointer with its
/// length. The store and message handles belong to the context's owner.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct CTL_CONTEXT
{
    /// <include file='BrareRio.xml' path='doc/member[@name="CTL_CONTEXT.dwMsgAndCertEncodingType"]/*' />
    public uint dwMsgAndCertEncodingType;

    /// <include file='BrareRio.xml' path='doc/member[@name="CTL_CONTEXT.pbCtlEncoded"]/*' />
    public byte* pbCtlEncoded;

    /// <include file='BrareRio.xml' path='doc/member[@name="CTL_CONTEXT.cbCtlEncoded"]/*' />
    public uint cbCtlEncoded;

    /// <include file='BrareRio.xml' path='doc/member[@name="CTL_CONTEXT.pCtlInfo"]/*' />
    public CTL_INFO* pCtlInfo;

    /// <include file='BrareRio.xml' path='doc/member[@name="CTL_CONTEXT.hCertStore"]/*' />
    public HCERTSTORE hCertStore;

    /// <include file='BrareRio.xml' path='doc/member[@name="CTL_CONTEXT.hCryptMsg"]/*' />
    public void* hCryptMsg;

    /// <include file='BrareRio.xml' path='doc/member[@name="CTL_CONTEXT.pbCtlContent"]/*' />
    public byte* pbCtlContent;

    /// <include file='BrareRio.xml' path='doc/member[@name="CTL_CONTEXT.cbCtlContent"]/*' />
    public uint cbCtlContent;
}
