/*
 * Lists usage identifiers: rgpszUsageIdentifier points at cUsageIdentifier ANSI string pointers,
 * so it is a pointer to pointers and each element needs its own dereference.
 */
using Windows.Win32.Foundation;

namespace Windows.Win32.Security.Cryptography;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe struct CTL_USAGE
{
    /// <include file='BrareRio.xml' path='doc/member[@name="CTL_USAGE.cUsageIdentifier"]/*' />
    public uint cUsageIdentifier;

    /// <include file='BrareRio.xml' path='doc/member[@name="CTL_USAGE.rgpszUsageIdentifier"]/*' />
    public PSTR* rgpszUsageIdentifier;
}
