/*
 * Holds the content of a certificate trust list; rgCTLEntry and rgExtension point to native arrays
 * whose lengths are cCTLEntry and cExtension, so index them only below those counts.
 */
using System.Runtime.InteropServices.ComTypes;

namespace Windows.Win32.Security.Cryptography;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe partial struct CTL_INFO
{
    public uint dwVersion;

    public CTL_USAGE SubjectUsage;

    public CRYPT_INTEGER_BLOB ListIdentifier;

    public CRYPT_INTEGER_BLOB SequenceNumber;

    public FILETIME ThisUpdate;

    public FILETIME NextUpdate;

    public CRYPT_ALGORITHM_IDENTIFIER SubjectAlgorithm;

    public uint cCTLEntry;

    public CTL_ENTRY* rgCTLEntry;

    public uint cExtension;

    public CERT_EXTENSION* rgExtension;
}
