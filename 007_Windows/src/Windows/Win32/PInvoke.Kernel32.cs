/*
 * Declares GetModuleHandle; passing a null PCWSTR yields the calling executable's module handle,
 * usable as an HINSTANCE.
 */
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32;

internal static partial class PInvoke
{
    [DllImport("KERNEL32.dll", ExactSpelling = true, EntryPoint = "GetModuleHandleW", SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern HMODULE GetModuleHandle(PCWSTR lpModuleName);
}
