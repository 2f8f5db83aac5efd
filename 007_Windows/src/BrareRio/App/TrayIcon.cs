/*
 * Keeps one notification-area icon present through a hidden message window. Show records the
 * wanted TrayPresence, and Sync decides whether to attach, retry a doubted guid, recheck, or send
 * a modify. Every shell call goes through Call, which times it; a call slower than BusyCallMs
 * silences rechecks for five minutes. Attach and Confirm leave the choice between guid and window
 * identity to TrayAttach, and raise GuidRefused when a retried guid is refused. The static window
 * procedure finds the instance by handle and reacts to shell restarts, to DPI and display changes
 * that resize icons, and to clicks that raise Opened or open a menu whose pick raises Chosen.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using BrareRio.Linux.Engine;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.Shell;
using Windows.Win32.UI.WindowsAndMessaging;

namespace BrareRio.App;

[SupportedOSPlatform("windows10.0.19041.0")]
internal sealed partial class TrayIcon : IDisposable
{
    /// <summary>
    /// Maps each message window handle to its owner, because the unmanaged window procedure is
    /// static and can reach the instance only through the handle it receives.
    /// </summary>
    private static readonly ConcurrentDictionary<nint, TrayIcon> Windows = new();
    private static readonly nint ClassName = Marshal.StringToHGlobalUni("BrareRioTray");
    private static ushort _class;
    /// <summary>
    /// Message the shell sends to the window for mouse activity on the icon; Handle reads the mouse
    /// message from its lParam.
    /// </summary>
    private const uint CallbackMessage = PInvoke.WM_APP + 1;
    /// <summary>
    /// Paired with the window handle when the icon is addressed by window identity instead of guid.
    /// </summary>
    private const uint IconId = 1;
    // Every call into the shell is measured, and a slow one keeps the icon from
    // being rechecked for a while.
    private const long BusyCallMs = 250;
    private const long BusyDwellMs = 300_000;
    /// <summary>
    /// Spacing of rechecks inside the watch; LateRecheckMs applies after it. Example: for a guid
    /// icon watched from t=0, with Show called often enough, checks fall near 1.5 s, 3 s and so on
    /// up to 10 s, then once a minute.
    /// </summary>
    private const long RecheckMs = 1500;
    private const long WatchMs = 10_000;
    private const long LateRecheckMs = 60_000;
    // The retry delay doubles, up to sixty seconds.
    private const long FirstRetryMs = 2_000;
    /// <summary>
    /// Example: failed attaches wait 2, 4, 8, 16 and 32 s, then 60 s for each later failure.
    /// </summary>
    private const long LastRetryMs = 60_000;

    private readonly string _assets;
    private readonly HWND _window;
    /// <summary>
    /// Registered message id for the shell's taskbar-recreated broadcast. Handle compares every
    /// message against it because the id is not a constant.
    /// </summary>
    private readonly uint _taskbarCreated;
    /// <summary>
    /// Icon handles at _iconSize, keyed by asset name. They are owned here and destroyed in Refit
    /// or Dispose.
    /// </summary>
    private readonly Dictionary<string, HICON> _icons = new(StringComparer.Ordinal);
    private readonly Guid? _guid;
    /// <summary>
    /// None means nothing is attached, and the next Sync goes to Attach.
    /// </summary>
    private TrayIdentity _identity;
    private bool _paused;
    /// <summary>
    /// Once set it stays set, and Attach no longer offers the guid.
    /// </summary>
    private bool _guidRefused;
    /// <summary>
    /// True while the icon is held by window identity after a guid failure; this makes Confirm
    /// retry the guid.
    /// </summary>
    private bool _guidDoubted;
    // What is wanted is kept apart from what the shell was last given.
    private TrayPresence? _wanted;
    private TrayPresence? _shown;
    /// <summary>
    /// This deadline and the ones below are Environment.TickCount64 values in milliseconds.
    /// </summary>
    private long _nextAttempt;
    private long _retryMs = FirstRetryMs;
    private long _nextCheck;
    private long _watchUntil;
    private long _quietUntil;
    private long _nextConfirm;
    /// <summary>
    /// Counts consecutive failed modifies. When it reaches ModifyFailuresBeforeAttach, the identity
    /// is dropped.
    /// </summary>
    private int _modifyFailures;
    private int _iconSize = SmallIconSize();
    /// <summary>
    /// Each flag lets its journal note be written at most once per instance.
    /// </summary>
    private bool _failureNoted, _lossNoted;
    private const int ModifyFailuresBeforeAttach = 3;
    private const long ConfirmAfterMs = 60_000;

    public TrayIcon(string assetFolder, TrayStrings strings, Guid? guid)
    {
        _assets = assetFolder;
        Strings = strings;
        _guid = guid;
        // RegisterWindowMessage returns the same id to every process that asks for this name,
        // which is how the shell's broadcast is recognised.
        _taskbarCreated = PInvoke.RegisterWindowMessage("TaskbarCreated");
        _window = CreateMessageWindow();
        // Until this entry exists, OnMessage passes every message to DefWindowProc.
        Windows[_window] = this;
    }

    public TrayStrings Strings { get; set; }
    /// <summary>
    /// Read only when the menu is built, to choose between resume and the two pause entries.
    /// </summary>
    public bool Paused { get => _paused; set => _paused = value; }

    public event EventHandler? Opened;
    public event EventHandler<TrayCommand>? Chosen;
    public event EventHandler? GuidRefused;

    /// <summary>
    /// States what should be on screen. Once the shell has accepted the picture, an
    /// unchanged one is only rechecked now and then.
    /// </summary>
    public void Show(TrayPresence presence)
    {
        ArgumentNullException.ThrowIfNull(presence);
        _wanted = presence;
        Sync();
    }

    private void Sync()
    {
        var presence = _wanted;
        if (presence is null)
        {
            return;
        }
        // The order matters. Attaching comes first, then the guid retry, then the cheap path for
        // an unchanged presence. Only a changed presence costs a modify.
        if (_identity == TrayIdentity.None)
        {
            Attach(presence);
            return;
        }
        if (Confirm(presence))
        {
            return;
        }
        if (_shown == presence)
        {
            Recheck(presence);
            return;
        }
        var ok = Call(TrayVerb.Modify, _identity, presence);
        // A failed modify under a guid may mean the shell dropped the icon, so a restore is tried
        // unless slow calls have imposed a quiet period.
        if (!ok && _identity == TrayIdentity.GuidId && Environment.TickCount64 >= _quietUntil)
        {
            ok = Restore(presence);
        }
        if (ok)
        {
            _shown = presence;
            _modifyFailures = 0;
            return;
        }
        // After a few failed changes the icon is attached from scratch.
        _nextConfirm = Environment.TickCount64 + ConfirmAfterMs;
        // Example: the first two failures leave the old _shown, so the next Sync tries the modify
        // again. The third failure clears identity and _shown, so the next Sync attaches.
        if (++_modifyFailures >= ModifyFailuresBeforeAttach)
        {
            _identity = TrayIdentity.None;
            _shown = null;
        }
    }

    private void Attach(TrayPresence presence)
    {
        if (Environment.TickCount64 < _nextAttempt)
        {
            return;
        }
        // The guid is offered only when one was supplied and has not been refused for good. Each
        // attempt goes through Call, so it is timed like any shell call.
        var outcome = TrayAttach.Run(_guid is not null && !_guidRefused,
            (verb, identity) => Call(verb, identity, presence));
        _identity = TrayAttach.IdentityOf(outcome);
        if (_identity == TrayIdentity.None)
        {
            if (!_failureNoted)
            {
                _failureNoted = true;
                BrareRio.Linux.Engine.Journal.Note("tray", "the shell took no icon, trying again");
            }
            _nextAttempt = Environment.TickCount64 + _retryMs;
            _retryMs = Math.Min(_retryMs * 2, LastRetryMs);
            return;
        }
        _shown = presence;
        _retryMs = FirstRetryMs;
        _modifyFailures = 0;
        // Accepted clears the doubt and starts the watch. TookWithoutGuid means the icon is up
        // under window identity, and Confirm retries the guid after a minute.
        if (outcome == TrayAttachOutcome.Accepted)
        {
            _guidDoubted = false;
            Watch();
        }
        else if (outcome == TrayAttachOutcome.TookWithoutGuid)
        {
            // The guid is tried again later, and given up once it is refused again.
            if (!_guidDoubted)
            {
                _guidDoubted = true;
                BrareRio.Linux.Engine.Journal.Note("tray", "guid failed, window identity until it is tried again");
            }
            _nextConfirm = Environment.TickCount64 + ConfirmAfterMs;
        }
    }

    private bool Confirm(TrayPresence presence)
    {
        // Acts only for a window-identity icon held after a guid failure, and only once the minute
        // set in Attach or below has passed.
        if (!_guidDoubted || _identity != TrayIdentity.WindowId || Environment.TickCount64 < _nextConfirm)
        {
            return false;
        }
        // Returning true tells Sync that the presence was just sent, so nothing more goes out this
        // time. The refusal case returns false, so Sync still updates the window-identity icon.
        switch (TrayAttach.Retry((verb, identity) => Call(verb, identity, presence)))
        {
            case TrayAttachOutcome.Accepted:
                _guidDoubted = false;
                _identity = TrayIdentity.GuidId;
                _shown = presence;
                _modifyFailures = 0;
                Watch();
                BrareRio.Linux.Engine.Journal.Note("tray", "guid accepted when tried again");
                return true;
            case TrayAttachOutcome.TookWithoutGuid:
                _guidDoubted = false;
                _guidRefused = true;
                GuidRefused?.Invoke(this, EventArgs.Empty);
                return false;
            default:
                _nextConfirm = Environment.TickCount64 + ConfirmAfterMs;
                return false;
        }
    }

    private void Recheck(TrayPresence presence)
    {
        var now = Environment.TickCount64;
        // Only guid icons are rechecked here, and never during a quiet period.
        if (_identity != TrayIdentity.GuidId || now < _nextCheck || now < _quietUntil)
        {
            return;
        }
        // The next check is scheduled before the restore is tried, so a slow or failing restore
        // does not repeat on every Show.
        _nextCheck = now + (now < _watchUntil ? RecheckMs : LateRecheckMs);
        Restore(presence);
    }

    private bool Restore(TrayPresence presence)
    {
        // Only a true result counts as a repaired loss, and only that case is logged and may start
        // a watch.
        if (!TrayAttach.Recover((verb, identity) => Call(verb, identity, presence)))
        {
            return false;
        }
        if (!_lossNoted)
        {
            _lossNoted = true;
            BrareRio.Linux.Engine.Journal.Note("tray", "the icon was gone, added again");
        }
        // A watch that is still running is not extended, so repeated restores keep its original
        // end.
        if (Environment.TickCount64 >= _watchUntil)
        {
            Watch();
        }
        return true;
    }

    // After an icon has been added or come back, for a while the membership is read
    // often enough for an icon that leaves to be noticed and put back.
    private void Watch()
    {
        _watchUntil = Environment.TickCount64 + WatchMs;
        _nextCheck = Environment.TickCount64 + RecheckMs;
    }

    /// <summary>
    /// One call into the shell, measured. A call that returns slowly keeps the
    /// rechecks quiet for a while.
    /// </summary>
    private bool Call(TrayVerb verb, TrayIdentity identity, TrayPresence? presence = null)
    {
        var started = Environment.TickCount64;
        // Exists is answered by asking for the icon's rectangle; every other verb becomes a
        // Shell_NotifyIcon message.
        var ok = verb == TrayVerb.Exists ? Locate(identity) : Notify(verb, identity, presence);
        var elapsed = Environment.TickCount64 - started;
        // Example: a call that returns after 400 ms sets _quietUntil to now plus five minutes. A
        // call of exactly 250 ms does not.
        if (elapsed > BusyCallMs)
        {
            _quietUntil = Environment.TickCount64 + BusyDwellMs;
        }
        return ok;
    }

    private unsafe bool Locate(TrayIdentity identity)
    {
        var id = new NOTIFYICONIDENTIFIER { cbSize = (uint)sizeof(NOTIFYICONIDENTIFIER) };
        if (identity == TrayIdentity.GuidId)
        {
            id.guidItem = _guid!.Value;
        }
        else
        {
            id.hWnd = _window;
            id.uID = IconId;
        }
        RECT rect;
        // The rectangle query succeeds only if the shell currently has the icon, which makes it a
        // presence test.
        return PInvoke.Shell_NotifyIconGetRect(&id, &rect).Succeeded;
    }

    private unsafe bool Notify(TrayVerb verb, TrayIdentity identity, TrayPresence? presence)
    {
        var byGuid = identity == TrayIdentity.GuidId;
        // hWnd is set even under guid identity, because the window still receives the callback
        // messages.
        NOTIFYICONDATAW data = new() { cbSize = (uint)sizeof(NOTIFYICONDATAW), hWnd = _window, uID = IconId };
        if (byGuid)
        {
            data.uFlags |= NOTIFY_ICON_DATA_FLAGS.NIF_GUID;
            data.guidItem = _guid!.Value;
        }
        // Remove, or a call without a presence, sends the identity alone.
        if (verb != TrayVerb.Remove && presence is not null)
        {
            data.uFlags |= NOTIFY_ICON_DATA_FLAGS.NIF_MESSAGE | NOTIFY_ICON_DATA_FLAGS.NIF_ICON
                | NOTIFY_ICON_DATA_FLAGS.NIF_TIP;
            data.uCallbackMessage = CallbackMessage;
            data.hIcon = IconFor(presence.Icon);
            var tip = presence.Tooltip;
            // The tooltip is copied into the fixed szTip buffer and terminated by hand.
            tip.AsSpan().CopyTo(data.szTip.AsSpan());
            data.szTip[tip.Length] = '\0';
        }
        var message = verb switch
        {
            TrayVerb.Add => NOTIFY_ICON_MESSAGE.NIM_ADD,
            TrayVerb.Modify => NOTIFY_ICON_MESSAGE.NIM_MODIFY,
            _ => NOTIFY_ICON_MESSAGE.NIM_DELETE,
        };
        return PInvoke.Shell_NotifyIcon(message, &data);
    }

    private unsafe HICON IconFor(string name)
    {
        if (_icons.TryGetValue(name, out var cached))
        {
            return cached;
        }
        // A file that cannot be loaded throws FileNotFoundException. From Show it reaches the
        // caller; during a message, OnMessage catches it.
        var path = Path.Combine(_assets, name + ".ico");
        HICON icon;
        fixed (char* file = path)
        {
            var handle = PInvoke.LoadImage(default(HINSTANCE), (PCWSTR)file, GDI_IMAGE_TYPE.IMAGE_ICON, _iconSize, _iconSize,
                IMAGE_FLAGS.LR_LOADFROMFILE);
            if (handle.IsNull)
            {
                throw new FileNotFoundException("a tray icon could not be loaded", path);
            }
            icon = new HICON(handle.Value);
        }
        _icons[name] = icon;
        return icon;
    }

    private static int SmallIconSize()
    {
        // The taskbar's own DPI is preferred, because the notification area may use a different
        // DPI than the system. A missing taskbar or a zero result falls back to the system DPI.
        var taskbar = PInvoke.FindWindow("Shell_TrayWnd", null);
        var dpi = taskbar.IsNull ? 0u : PInvoke.GetDpiForWindow(taskbar);
        if (dpi == 0)
        {
            dpi = PInvoke.GetDpiForSystem();
        }
        return PInvoke.GetSystemMetricsForDpi(SYSTEM_METRICS_INDEX.SM_CXSMICON, dpi);
    }

    private void Refit()
    {
        var size = SmallIconSize();
        if (size == _iconSize)
        {
            return;
        }
        // Old handles are destroyed only after Sync has sent icons at the new size.
        var stale = new List<HICON>(_icons.Values);
        _icons.Clear();
        _iconSize = size;
        // Forgetting what was shown sends the glyph at its new size right away.
        _shown = null;
        Sync();
        foreach (var icon in stale)
        {
            PInvoke.DestroyIcon(icon);
        }
    }

    /// <summary>
    /// Windows calls this directly as the window procedure, so no managed exception may leave it.
    /// The try below catches everything.
    /// </summary>
    [UnmanagedCallersOnly(CallConvs = [typeof(System.Runtime.CompilerServices.CallConvStdcall)])]
    private static unsafe LRESULT OnMessage(HWND window, uint message, WPARAM wParam, LPARAM lParam)
    {
        try
        {
            // Handle returns true only for messages it fully consumes; those get 0 instead of
            // default processing.
            if (Windows.TryGetValue(window, out var self) && self.Handle(message, lParam))
            {
                return new LRESULT(0);
            }
        }
        catch (Exception)
        {
            // A message window must not unwind back into the shell.
        }
        return PInvoke.DefWindowProc(window, message, wParam, lParam);
    }

    private bool Handle(uint message, LPARAM lParam)
    {
        // Clearing _nextAttempt and the backoff lets Sync attach at once instead of waiting out a
        // delay from before the restart. Refit runs first, so a new taskbar DPI gets icons at the
        // right size.
        if (message == _taskbarCreated)
        {
            // The shell restarted and the icon is gone, so it is attached anew.
            _identity = TrayIdentity.None;
            _shown = null;
            _nextAttempt = 0;
            _retryMs = FirstRetryMs;
            Refit();
            Sync();
            return false;
        }
        switch (message)
        {
            // Returning true keeps DefWindowProc from handling WM_CLOSE, which would destroy the
            // window.
            case PInvoke.WM_CLOSE:
                // A close request leaves the message window in place.
                return true;
            // Settings, display and DPI changes may change the icon size.
            case PInvoke.WM_SETTINGCHANGE:
            case PInvoke.WM_DISPLAYCHANGE:
            case PInvoke.WM_DPICHANGED:
                Refit();
                return false;
        }
        if (message != CallbackMessage)
        {
            return false;
        }
        switch ((uint)lParam.Value)
        {
            case PInvoke.WM_LBUTTONUP:
                Opened?.Invoke(this, EventArgs.Empty);
                break;
            case PInvoke.WM_RBUTTONUP:
                ShowMenu();
                break;
        }
        return false;
    }

    private void ShowMenu()
    {
        using var menu = PInvoke.CreatePopupMenu_SafeHandle();
        Append(menu, TrayCommand.OpenFolder, Strings.OpenFolder);
        Append(menu, TrayCommand.OpenWindow, Strings.OpenWindow);
        Separator(menu);
        if (_paused)
        {
            Append(menu, TrayCommand.Resume, Strings.ResumeNow);
        }
        else
        {
            Append(menu, TrayCommand.PauseForAnHour, Strings.PauseForAnHour);
            Append(menu, TrayCommand.PauseUntilTomorrow, Strings.PauseUntilTomorrow);
        }
        Append(menu, TrayCommand.Settings, Strings.Settings);
        Separator(menu);
        Append(menu, TrayCommand.Quit, Strings.Quit);
        // Foregrounding the window before tracking lets the menu close when the user clicks
        // elsewhere.
        PInvoke.SetForegroundWindow(_window);
        PInvoke.GetCursorPos(out var point);
        // TPM_RETURNCMD makes the call return the chosen id instead of posting WM_COMMAND. A
        // result of 0 means the menu was dismissed.
        var chosen = PInvoke.TrackPopupMenuEx(menu, (uint)(TRACK_POPUP_MENU_FLAGS.TPM_RIGHTBUTTON | TRACK_POPUP_MENU_FLAGS.TPM_RETURNCMD), point.X, point.Y, _window, null);
        if (chosen.Value != 0)
        {
            // Append adds one to each id so that 0 stays free for a dismissed menu. For example,
            // id 1 maps back to the command whose value is 0.
            Chosen?.Invoke(this, (TrayCommand)(chosen.Value - 1));
        }
    }

    private static void Append(DestroyMenuSafeHandle menu, TrayCommand command, string text)
    {
        PInvoke.AppendMenu(menu, MENU_ITEM_FLAGS.MF_BYCOMMAND, (uint)command + 1u, text);
    }

    private static void Separator(DestroyMenuSafeHandle menu)
    {
        PInvoke.AppendMenu(menu, MENU_ITEM_FLAGS.MF_SEPARATOR, 0u, string.Empty);
    }

    public void Dispose()
    {
        // The instance is unregistered first, so messages that arrive during teardown fall through
        // to DefWindowProc.
        Windows.TryRemove(_window, out _);
        if (_identity != TrayIdentity.None)
        {
            // The icon is removed from the shell before its handles are destroyed below.
            Call(TrayVerb.Remove, _identity);
            _identity = TrayIdentity.None;
        }
        foreach (var icon in _icons.Values)
        {
            PInvoke.DestroyIcon(icon);
        }
        _icons.Clear();
        if (!_window.IsNull)
        {
            PInvoke.DestroyWindow(_window);
        }
    }
}
