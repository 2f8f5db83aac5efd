using BrareRio.Core.Api;
using BrareRio.Core.Engine;
using BrareRio.Core.Index;

namespace BrareRio.Linux.Engine;

/// <summary>The account's grace while it is over quota: until when whole files may still be
/// downloaded, and when its contents are due to be deleted.</summary>
public sealed record GraceWindow(DateTimeOffset? DownloadUntil, DateTimeOffset? DeleteAt)
{
    public static GraceWindow? Of(AccountInfo account)
    {
        ArgumentNullException.ThrowIfNull(account);
        var downloadUntil = account.GraceDownloadUntil;
        var deleteAt = account.GraceDeleteAt;
        // Null unless the account is over quota and at least one of the two times is known. A
        // single known time still makes a window.
        if (!account.OverQuota || (downloadUntil is null && deleteAt is null)) return null;
        return new GraceWindow(downloadUntil, deleteAt);
    }
}

/// <summary>Whether the account will give a whole file right now.
///
/// A refused transfer closes the suspension. The account's readings keep the grace window and
/// whether the account itself refuses downloads; a closure is only released by a reading sent
/// after it, that does not refuse, whose window moved since the closure, and only once the
/// closure has stood for at least <see cref="LeastClosed"/>.</summary>
public sealed class DownloadSuspension
{
    public static readonly TimeSpan LeastClosed = TimeSpan.FromMinutes(1);

    private readonly Func<DateTimeOffset> _now;
    private readonly TimeSpan _least;
    private readonly Lock _gate = new();

    /// <summary>
    /// Volatile so that Closed can be read without the gate. Every other field is touched only
    /// under the gate.
    /// </summary>
    private volatile bool _closed;
    private DateTimeOffset _closedAt;
    private DateTimeOffset? _closedUnder;
    private GraceWindow? _window;
    private bool _serverRefuses;

    public DownloadSuspension(Func<DateTimeOffset>? now = null, TimeSpan? least = null)
    {
        _now = now ?? (() => DateTimeOffset.UtcNow);
        // A closure is released only after it has stood at least this long.
        _least = least ?? LeastClosed;
    }

    public event EventHandler? Changed;

    /// <summary>Whether a refused transfer has closed the suspension and no later reading has
    /// released it.</summary>
    public bool Closed => _closed;

    /// <summary>What the last reading said about the account's grace.</summary>
    public GraceWindow? Window { get { lock (_gate) return _window; } }

    /// <summary>Whether there is a reason not to ask this account for a whole file right now: the
    /// suspension is closed, the account refuses downloads, or the grace window's download time
    /// has passed.</summary>
    public bool Suspended
    {
        get
        {
            lock (_gate)
            {
                if (_closed || _serverRefuses) return true;
                // The download time itself already counts as passed: until 12:00 and now 12:00 is
                // suspended.
                return _window is { DownloadUntil: { } until } && _now() >= until;
            }
        }
    }

    /// <summary>Records that the account has refused a transfer, closing the suspension under the
    /// current window. Reports whether this call was the one that closed it.</summary>
    public bool Refused()
    {
        lock (_gate)
        {
            // Only the first refusal stamps the time and window. Later refusals do not restart the
            // minute.
            if (_closed) return false;
            _closedAt = _now();
            _closedUnder = _window?.DownloadUntil;
            _closed = true;
        }
        // Handlers run after the gate is released, so they never hold it.
        Raise();
        return true;
    }

    /// <summary>Reads the account's reported state. <c>sentAt</c> is when the request whose reply
    /// this is was sent; a reading sent before the closure cannot release it. Returns whether this
    /// reading released the closure.</summary>
    public bool Saw(AccountInfo account, DateTimeOffset sentAt)
    {
        ArgumentNullException.ThrowIfNull(account);
        var window = GraceWindow.Of(account);
        // The volume is exhausted and the account refuses downloads.
        var refusing = account.OverQuota && account.Access.Read && account.Access.Download == false;

        var reverted = false;
        bool changed;
        lock (_gate)
        {
            // Windows are records compared by value, so a reading with the same two times is not a
            // change.
            changed = window != _window || refusing != _serverRefuses;
            _window = window;
            _serverRefuses = refusing;

            // A reading sent at the very moment of closure counts as after it.
            if (_closed && sentAt >= _closedAt)
            {
                // The window must have moved since the closure. A closure taken with no window
                // takes the first one seen afterwards as its own.
                var untilNow = window?.DownloadUntil;
                bool moved;
                // A window that has vanished counts as moved.
                if (untilNow is null) moved = true;
                else if (_closedUnder is null) { _closedUnder = untilNow; moved = false; }
                else moved = untilNow != _closedUnder;

                // Closed at 10:00:00, a reading at 10:00:40 with a moved window keeps the closure;
                // the same reading at 10:01:00 releases it.
                if (moved && !refusing && account.Access.Download != false
                    && _now() - _closedAt >= _least)
                {
                    _closed = false;
                    _closedUnder = null;
                    reverted = true;
                }
            }
        }

        if (changed || reverted) Raise();
        return reverted;
    }

    /// <summary>Clears everything known: the closure, the window and the account's refusal. The
    /// next reading records what holds.</summary>
    public void Forget()
    {
        bool changed;
        lock (_gate)
        {
            changed = _closed || _window is not null || _serverRefuses;
            _closed = false;
            _closedUnder = null;
            _window = null;
            _serverRefuses = false;
        }
        if (changed) Raise();
    }

    private void Raise()
    {
        // The state has already changed, so a failing handler is only noted.
        try { Changed?.Invoke(this, EventArgs.Empty); }
        catch (Exception e) when (e is not OutOfMemoryException) { Journal.Note("téléchargements", e.GetType().Name); }
    }
}
