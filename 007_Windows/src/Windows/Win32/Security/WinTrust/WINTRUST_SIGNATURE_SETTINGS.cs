/*
 * Chooses which of a file's signatures WinTrust checks; cbStruct must hold this struct's size, and
 * dwFlags decides whether dwIndex is read or cSecondarySigs is filled in.
 */
using Windows.Win32.Security.Cryptography;

namespace Windows.Win32.Security.WinTrust;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe partial struct WINTRUST_SIGNATURE_SETTINGS
{
    public uint cbStruct;

    public uint dwIndex;

    public WINTRUST_SIGNATURE_SETTINGS_FLAGS dwFlags;

    public uint cSecondarySigs;

    public uint dwVerifiedSigIndex;

    public CERT_STRONG_SIGN_PARA* pCryptoPolicy;
}
