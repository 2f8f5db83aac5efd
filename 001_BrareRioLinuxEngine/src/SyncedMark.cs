using System.Diagnostics.CodeAnalysis;

namespace BrareRio.Linux.Engine;

/// <summary>
/// Remembers when the disk last agreed with the server about everything
/// it had to say.
/// </summary>
/// <remarks>
/// The mark is an instant, not a duration: a reader derives "how long ago"
/// from it, so a disk that has since been waiting on an unreachable server
/// still reports the moment it last agreed.
/// </remarks>
public sealed class SyncedMark
{
    /// <summary>
    /// How often a quiet disk re-reads its connections.
    /// </summary>
    public static readonly TimeSpan ConfirmEvery = TimeSpan.FromMinutes(1);

    // Injected, defaulting to UtcNow, so a test can supply its own clock.
    private readonly Func<DateTimeOffset> _now;
    private readonly Lock _gate = new();
    private DateTimeOffset? _at;

    public SyncedMark(Func<DateTimeOffset>? now = null) =>
        _now = now ?? (() => DateTimeOffset.UtcNow);

    /// <summary>
    /// When the disk last agreed with its server about everything it said,
    /// or <see langword="null"/> while there is nothing for that to mean.
    /// </summary>
    public DateTimeOffset? At
    {
        get
        {
            // DateTimeOffset? spans several fields, so an unlocked read could see half of a
            // concurrent write.
            lock (_gate) return _at;
        }
    }

    /// <summary>
    /// Puts the mark back into the state it was last written out in, for a
    /// restart that should find what it left behind.
    /// </summary>
    public void Restore(DateTimeOffset? at)
    {
        lock (_gate) _at = at;
    }

    /// <summary>
    /// Forgets any agreement there was.
    /// </summary>
    public void Forget() => Restore(null);

    /// <summary>
    /// Notes that the work done just now left the disk up to date when it
    /// was not beforehand.
    /// </summary>
    /// <returns>The new mark, or <see langword="null"/> if nothing moved.</returns>
    public DateTimeOffset? Moved(SyncActivity before, SyncActivity after)
    {
        // Only a change into UpToDate stamps the mark; staying up to date, or leaving that state,
        // keeps the old instant.
        if (after != SyncActivity.UpToDate || before == SyncActivity.UpToDate)
            return null;
        lock (_gate) return _at = _now();
    }

    /// <summary>
    /// Takes the word for it that the disk is up to date.
    /// </summary>
    /// <remarks>
    /// Rate-limited where <see cref="Moved"/> is not: the mark is refreshed
    /// at most once every <see cref="ConfirmEvery"/>.
    /// </remarks>
    /// <returns>The new mark, or <see langword="null"/> if nothing moved.</returns>
    public DateTimeOffset? Confirmed(SyncActivity current)
    {
        if (current != SyncActivity.UpToDate)
            return null;

        lock (_gate)
        {
            // The clock is read inside the lock so that the check and the stamp act as one step,
            // and concurrent confirmations refresh at most once.
            DateTimeOffset now = _now();
            // With no mark, the first confirmation always stamps. With a mark at 10:00:00, a call
            // at 10:00:59 returns null and one at 10:01:00 refreshes.
            if (_at is { } at && now - at < ConfirmEvery) return null;
            return _at = now;
        }
    }
}
