/*
 * Flag bits for strong-signature checks; as a Flags enum they combine with OR, so CRL plus OCSP
 * gives 0x3.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Windows.Win32.Security.Cryptography;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Flags]
internal enum CERT_STRONG_SIGN_FLAGS : uint
{
    CERT_STRONG_SIGN_ENABLE_CRL_CHECK = 0x00000001,
    CERT_STRONG_SIGN_ENABLE_OCSP_CHECK = 0x00000002,
}
