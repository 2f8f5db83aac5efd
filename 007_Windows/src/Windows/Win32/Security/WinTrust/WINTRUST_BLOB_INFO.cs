using Windows.Win32.Foundation;

namespace Windows.Win32.Security.WinTrust;

/// <summary>
/// Describes an in-memory subject for verification. cbStruct must hold the size of this struct,
/// pbMemObject must point to cbMemObject readable bytes, and the signed message pointer and length
/// follow the same pairing rule.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct WINTRUST_BLOB_INFO
{
    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_BLOB_INFO.cbStruct"]/*' />
    public uint cbStruct;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_BLOB_INFO.gSubject"]/*' />
    public global::System.Guid gSubject;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_BLOB_INFO.pcwszDisplayName"]/*' />
    public PCWSTR pcwszDisplayName;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_BLOB_INFO.cbMemObject"]/*' />
    public uint cbMemObject;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_BLOB_INFO.pbMemObject"]/*' />
    public byte* pbMemObject;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_BLOB_INFO.cbMemSignedMsg"]/*' />
    public uint cbMemSignedMsg;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_BLOB_INFO.pbMemSignedMsg"]/*' />
    public byte* pbMemSignedMsg;
}
