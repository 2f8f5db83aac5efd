/*
 * Describes a window class for RegisterClassEx, with cbSize set to the struct's size; lpfnWndProc
 * is an unmanaged stdcall function pointer, so it must point to a method marked
 * UnmanagedCallersOnly, and lpszClassName must stay pinned until registration returns.
 */
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;

namespace Windows.Win32.UI.WindowsAndMessaging;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal unsafe partial struct WNDCLASSEXW
{
    public uint cbSize;

    public WNDCLASS_STYLES style;

    public delegate* unmanaged[Stdcall]<HWND, uint, WPARAM, LPARAM, LRESULT> lpfnWndProc;

    public int cbClsExtra;

    public int cbWndExtra;

    public HINSTANCE hInstance;

    public HICON hIcon;

    public HCURSOR hCursor;

    public HBRUSH hbrBackground;

    public PCWSTR lpszMenuName;

    public PCWSTR lpszClassName;

    public HICON hIconSm;
}
