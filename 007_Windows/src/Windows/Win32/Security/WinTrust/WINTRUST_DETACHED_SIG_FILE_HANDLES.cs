/*
 * File-handle form of a detached signature: one handle for the content file and one for its
 * separate signature file.
 */
using Windows.Win32.Foundation;

namespace Windows.Win32.Security.WinTrust;

/// <summary>
/// This struct is the handle-based counterpart of WINTRUST_DETACHED_SIG_BLOBS.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal struct WINTRUST_DETACHED_SIG_FILE_HANDLES
{
    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DETACHED_SIG_FILE_HANDLES.hContentFile"]/*' />
    public HANDLE hContentFile;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_DETACHED_SIG_FILE_HANDLES.hSignatureFile"]/*' />
    public HANDLE hSignatureFile;
}
