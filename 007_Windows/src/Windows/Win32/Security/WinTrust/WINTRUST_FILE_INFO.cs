/*
 * Describes a file subject by path and an optional open handle.
 */
using Windows.Win32.Foundation;

namespace Windows.Win32.Security.WinTrust;

/// <summary>
/// pgKnownSubject is a pointer to a GUID rather than a GUID by value, so it can be left null.
/// WINTRUST_DATA selects this struct with WTD_CHOICE_FILE.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct WINTRUST_FILE_INFO
{
    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_FILE_INFO.cbStruct"]/*' />
    public uint cbStruct;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_FILE_INFO.pcwszFilePath"]/*' />
    public PCWSTR pcwszFilePath;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_FILE_INFO.hFile"]/*' />
    public HANDLE hFile;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_FILE_INFO.pgKnownSubject"]/*' />
    public global::System.Guid* pgKnownSubject;
}
