using System.ComponentModel;
using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace BrareRio.App;

internal sealed partial class TrayIcon
{
    /// <summary>
    /// The window the shell talks to about the icon. It is a hidden top-level window, not a
    /// message-only one: TaskbarCreated and the settings and display broadcasts reach top-level
    /// windows only. The class is registered once per process.
    /// </summary>
    private static unsafe HWND CreateMessageWindow()
    {
        HINSTANCE instance = PInvoke.GetModuleHandle(default(PCWSTR));
        if (_class == 0)
        {
            var type = new WNDCLASSEXW
            {
                cbSize = (uint)sizeof(WNDCLASSEXW),
                lpfnWndProc = &OnMessage,
                hInstance = instance,
                lpszClassName = (PCWSTR)(char*)ClassName,
            };
            _class = PInvoke.RegisterClassEx(&type);
            if (_class == 0)
            {
                throw new Win32Exception(Marshal.GetLastPInvokeError());
            }
        }
        var window = PInvoke.CreateWindowEx(0, (PCWSTR)(char*)ClassName, default, 0, 0, 0, 0, 0, default, default, instance, null);
        if (window.IsNull)
        {
            throw new Win32Exception(Marshal.GetLastPInvokeError());
        }
        return window;
    }
}
