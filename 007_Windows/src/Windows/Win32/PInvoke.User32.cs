/*
 * Declares the USER32 entry points and message numbers for registering a window class, creating,
 * finding and destroying windows, reading DPI and icon sizes, loading icons, and building and
 * showing popup menus. String overloads pin each .NET string with fixed so the native call gets a
 * stable, null-terminated UTF-16 pointer, and the SafeHandle overloads hold a reference on the
 * menu handle for the length of the call. Imports marked SetLastError keep the Win32 error code
 * for Marshal.GetLastPInvokeError after a failing call.
 */
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Windows.Win32;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.333+1404ffd3a1.RR")]
internal static partial class PInvoke
{
    internal const uint WM_CLOSE = 0x0010;

    internal const uint WM_SETTINGCHANGE = 0x001A;

    internal const uint WM_DISPLAYCHANGE = 0x007E;

    internal const uint WM_LBUTTONUP = 0x0202;

    internal const uint WM_RBUTTONUP = 0x0205;

    internal const uint WM_DPICHANGED = 0x02E0;

    /// <summary>
    /// Message numbers from WM_APP up to 0xBFFF are free for private use, e.g. WM_APP + 1 gives
    /// 0x8001.
    /// </summary>
    internal const uint WM_APP = 0x8000;

    /// <summary>
    /// Returns the same nonzero number for the same string in every process, or 0 on failure.
    /// </summary>
    [DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "RegisterWindowMessageW", SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern uint RegisterWindowMessage(PCWSTR lpString);

    internal static unsafe uint RegisterWindowMessage(string lpString)
    {
        // A null string pins to a null pointer; otherwise the pinned buffer ends in a null
        // character, as PCWSTR requires.
        fixed (char* lpStringLocal = lpString)
        {
            return RegisterWindowMessage((PCWSTR)lpStringLocal);
        }
    }

    /// <summary>
    /// Returns the class atom, or 0 if registration fails.
    /// </summary>
    [DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "RegisterClassExW", SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern unsafe ushort RegisterClassEx(WNDCLASSEXW* param0);

    [DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "CreateWindowExW", SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern unsafe HWND CreateWindowEx(WINDOW_EX_STYLE dwExStyle, PCWSTR lpClassName, PCWSTR lpWindowName, WINDOW_STYLE dwStyle, int X, int Y, int nWidth, int nHeight, HWND hWndParent, HMENU hMenu, HINSTANCE hInstance, void* lpParam);

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern BOOL DestroyWindow(HWND hWnd);

    [DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "DefWindowProcW")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern LRESULT DefWindowProc(HWND hWnd, uint Msg, WPARAM wParam, LPARAM lParam);

    [DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "FindWindowW", SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern HWND FindWindow(PCWSTR lpClassName, PCWSTR lpWindowName);

    /// <summary>
    /// A null lpWindowName pins to a null pointer, which matches windows of any title, so only the
    /// class name is compared.
    /// </summary>
    internal static unsafe HWND FindWindow(string lpClassName, string? lpWindowName)
    {
        fixed (char* lpWindowNameLocal = lpWindowName)
        {
            fixed (char* lpClassNameLocal = lpClassName)
            {
                return FindWindow((PCWSTR)lpClassNameLocal, (PCWSTR)lpWindowNameLocal);
            }
        }
    }

    /// <summary>
    /// Returns the DPI for the window, e.g. 144 at 150 percent scaling against the base of 96.
    /// </summary>
    [DllImport("USER32.dll", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern uint GetDpiForWindow(HWND hwnd);

    [DllImport("USER32.dll", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern uint GetDpiForSystem();

    [DllImport("USER32.dll", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern int GetSystemMetricsForDpi(SYSTEM_METRICS_INDEX nIndex, uint dpi);

    /// <summary>
    /// The result is a generic HANDLE; for IMAGE_ICON it is turned into an HICON through nint, and
    /// a null handle means loading failed.
    /// </summary>
    [DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "LoadImageW", SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern HANDLE LoadImage(HINSTANCE hInst, PCWSTR name, GDI_IMAGE_TYPE type, int cx, int cy, IMAGE_FLAGS fuLoad);

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern BOOL DestroyIcon(HICON hIcon);

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern HMENU CreatePopupMenu();

    /// <summary>
    /// Wraps the new menu in a DestroyMenuSafeHandle marked as owning it, for use with the
    /// SafeHandle overloads of AppendMenu and TrackPopupMenuEx.
    /// </summary>
    internal static DestroyMenuSafeHandle CreatePopupMenu_SafeHandle() => new(CreatePopupMenu(), ownsHandle: true);

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern BOOL DestroyMenu(HMENU hMenu);

    [DllImport("USER32.dll", ExactSpelling = true, EntryPoint = "AppendMenuW", SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern BOOL AppendMenu(HMENU hMenu, MENU_ITEM_FLAGS uFlags, nuint uIDNewItem, PCWSTR lpNewItem);

    /// <summary>
    /// Adds one item to a menu held in a SafeHandle; uIDNewItem is the command number
    /// TrackPopupMenuEx reports when that item is picked.
    /// </summary>
    internal static unsafe BOOL AppendMenu(SafeHandle hMenu, MENU_ITEM_FLAGS uFlags, nuint uIDNewItem, string lpNewItem)
    {
        bool hMenuAddRef = false;
        try
        {
            fixed (char* lpNewItemLocal = lpNewItem)
            {
                // AddRef runs inside try so that, if it throws on a closed handle, hMenuAddRef
                // stays false and finally skips the release; once taken, the reference keeps the
                // handle from being freed while the native call uses it.
                hMenu.DangerousAddRef(ref hMenuAddRef);
                return AppendMenu((HMENU)hMenu.DangerousGetHandle(), uFlags, uIDNewItem, (PCWSTR)lpNewItemLocal);
            }
        }
        finally
        {
            if (hMenuAddRef)
            {
                hMenu.DangerousRelease();
            }
        }
    }

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern unsafe BOOL TrackPopupMenuEx(HMENU hMenu, uint uFlags, int x, int y, HWND hwnd, TPMPARAMS* lptpm);

    /// <summary>
    /// uFlags is a plain uint, so TRACK_POPUP_MENU_FLAGS values are cast; with TPM_RETURNCMD the
    /// native call returns the chosen item's command number, or 0 when nothing is chosen, in place
    /// of a true or false result.
    /// </summary>
    internal static unsafe BOOL TrackPopupMenuEx(SafeHandle hMenu, uint uFlags, int x, int y, HWND hwnd, TPMPARAMS? lptpm)
    {
        bool hMenuAddRef = false;
        try
        {
            hMenu.DangerousAddRef(ref hMenuAddRef);
            // The optional TPMPARAMS is copied to a local so its address can be taken; with no
            // value a null pointer is passed instead and the local goes unused.
            TPMPARAMS lptpmLocal = lptpm ?? default;
            return TrackPopupMenuEx((HMENU)hMenu.DangerousGetHandle(), uFlags, x, y, hwnd, lptpm.HasValue ? &lptpmLocal : null);
        }
        finally
        {
            if (hMenuAddRef)
            {
                hMenu.DangerousRelease();
            }
        }
    }

    [DllImport("USER32.dll", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern BOOL SetForegroundWindow(HWND hWnd);

    [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern unsafe BOOL GetCursorPos(global::System.Drawing.Point* lpPoint);

    /// <summary>
    /// Fills lpPoint with the cursor's screen coordinates; the two ints of System.Drawing.Point
    /// match the native point layout.
    /// </summary>
    internal static unsafe BOOL GetCursorPos(out global::System.Drawing.Point lpPoint)
    {
        // Pinning the out parameter keeps its address fixed even when it refers to a field of a
        // movable object.
        fixed (global::System.Drawing.Point* lpPointLocal = &lpPoint)
        {
            return GetCursorPos(lpPointLocal);
        }
    }
}
