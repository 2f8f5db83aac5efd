/*
 * Declares the notification-area calls: Shell_NotifyIcon adds, changes or removes an icon
 * described by NOTIFYICONDATAW, and Shell_NotifyIconGetRect reports that icon's screen rectangle.
 */
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.UI.Shell;

namespace Windows.Win32;

internal static partial class PInvoke
{
    [DllImport("SHELL32.dll", ExactSpelling = true, EntryPoint = "Shell_NotifyIconW")]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern unsafe BOOL Shell_NotifyIcon(NOTIFY_ICON_MESSAGE dwMessage, NOTIFYICONDATAW* lpData);

    /// <summary>
    /// Check the returned HRESULT's Succeeded before reading iconLocation.
    /// </summary>
    [DllImport("SHELL32.dll", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    internal static extern unsafe HRESULT Shell_NotifyIconGetRect(NOTIFYICONIDENTIFIER* identifier, RECT* iconLocation);
}
