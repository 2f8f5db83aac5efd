/*
 * One trust-list entry: a subject identifier blob plus cAttribute attributes reached through
 * rgAttribute, following the same counted-array pattern as CRYPT_ATTRIBUTES.
 */
namespace Windows.Win32.Security.Cryptography;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct CTL_ENTRY
{
    /// <include file='BrareRio.xml' path='doc/member[@name="CTL_ENTRY.SubjectIdentifier"]/*' />
    public CRYPT_INTEGER_BLOB SubjectIdentifier;

    /// <include file='BrareRio.xml' path='doc/member[@name="CTL_ENTRY.cAttribute"]/*' />
    public uint cAttribute;

    /// <include file='BrareRio.xml' path='doc/member[@name="CTL_ENTRY.rgAttribute"]/*' />
    public CRYPT_ATTRIBUTE* rgAttribute;
}
