/*
 * Describes a file to be checked against a catalog: the catalog path, the member's tag, path or
 * open handle, and a precomputed hash of cbCalculatedFileHash bytes at pbCalculatedFileHash.
 * pcCatalogContext points at the catalog's CTL_CONTEXT. WINTRUST_DATA reaches this struct through
 * its union when dwUnionChoice is WTD_CHOICE_CATALOG.
 */
using Windows.Win32.Foundation;
using Windows.Win32.Security.Cryptography;

namespace Windows.Win32.Security.WinTrust;

/// <summary>
/// cbStruct is a byte count for this struct and depends on pointer size. hCatAdmin is a bare nint
/// rather than a typed handle, so nothing converts or releases it on its own.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct WINTRUST_CATALOG_INFO
{
    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CATALOG_INFO.cbStruct"]/*' />
    public uint cbStruct;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CATALOG_INFO.dwCatalogVersion"]/*' />
    public uint dwCatalogVersion;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CATALOG_INFO.pcwszCatalogFilePath"]/*' />
    public PCWSTR pcwszCatalogFilePath;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CATALOG_INFO.pcwszMemberTag"]/*' />
    public PCWSTR pcwszMemberTag;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CATALOG_INFO.pcwszMemberFilePath"]/*' />
    public PCWSTR pcwszMemberFilePath;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CATALOG_INFO.hMemberFile"]/*' />
    public HANDLE hMemberFile;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CATALOG_INFO.pbCalculatedFileHash"]/*' />
    public byte* pbCalculatedFileHash;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CATALOG_INFO.cbCalculatedFileHash"]/*' />
    public uint cbCalculatedFileHash;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CATALOG_INFO.pcCatalogContext"]/*' />
    public CTL_CONTEXT* pcCatalogContext;

    /// <include file='BrareRio.xml' path='doc/member[@name="WINTRUST_CATALOG_INFO.hCatAdmin"]/*' />
    public nint hCatAdmin;
}
