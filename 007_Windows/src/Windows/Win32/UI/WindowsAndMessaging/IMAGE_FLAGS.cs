/*
 * LoadImage options; an image loaded with LR_SHARED is owned by the system and is not passed to
 * DestroyIcon.
 */
namespace Windows.Win32.UI.WindowsAndMessaging;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
[global::System.Flags]
internal enum IMAGE_FLAGS : uint
{
    LR_DEFAULTCOLOR = 0x00000000,

    LR_LOADFROMFILE = 0x00000010,

    LR_DEFAULTSIZE = 0x00000040,

    LR_SHARED = 0x00008000,
}
