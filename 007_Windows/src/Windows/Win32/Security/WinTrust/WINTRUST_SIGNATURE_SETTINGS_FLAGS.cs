/*
 * WSS_VERIFY_SPECIFIC makes dwIndex pick the signature; WSS_GET_SECONDARY_SIG_COUNT asks for the
 * secondary signature count.
 */
namespace Windows.Win32.Security.WinTrust;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Flags]
internal enum WINTRUST_SIGNATURE_SETTINGS_FLAGS : uint
{
    WSS_VERIFY_SPECIFIC = 0x00000001,

    WSS_GET_SECONDARY_SIG_COUNT = 0x00000002,
}
