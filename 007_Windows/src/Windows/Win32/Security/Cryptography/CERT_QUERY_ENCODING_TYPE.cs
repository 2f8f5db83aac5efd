using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Windows.Win32.Security.Cryptography;

/// <summary>Specifies the type of encoding used. Specify both encoding types with a logical <c>OR</c> operation.</summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Flags]
internal enum CERT_QUERY_ENCODING_TYPE : uint
{
    /// <summary>X.509 certificate encoding</summary>
    X509_ASN_ENCODING = 0x00000001,
    /// <summary>PKCS #7 encoding</summary>
    PKCS_7_ASN_ENCODING = 0x00010000,
}
