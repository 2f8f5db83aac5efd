using System;

namespace BrareRio.Linux.Engine;

/// <summary>
///     When a feed looks again: while something used the drive in
///     the last minute it looks every few seconds, while the window is open
///     every fifteen seconds, otherwise a bit less than once a minute, and
///     while the session is locked or energy is being saved every five minutes.
/// </summary>
public static class FeedPace
{
    /// <summary>While something uses the drive: seconds-fresh sufficiency.</summary>
    public static readonly TimeSpan Busy = TimeSpan.FromSeconds(3);

    /// <summary>Open and waited on, with nothing running.</summary>
    public static readonly TimeSpan Watched = TimeSpan.FromSeconds(15);

    /// <summary>No window open and no recent use.</summary>
    public static readonly TimeSpan Background = TimeSpan.FromSeconds(50);

    /// <summary>A locked session or energy saving.</summary>
    public static readonly TimeSpan Resting = TimeSpan.FromMinutes(5);

    /// <summary>How recent the last use counts as use.</summary>
    public static readonly TimeSpan Recent = TimeSpan.FromMinutes(1);

    /// <summary>The interval for the next wait, from what is known about the
    /// moment (a locked session is idle whatever it left behind).</summary>
    public static TimeSpan For(FeedMoment moment)
    {
        // A locked session or energy saving means the resting interval.
        if (moment.SessionLocked || moment.SavingEnergy) return Resting;
        // Use within the recent interval keeps the feed busy; a last use that
        // lies in the future doesn't count.
        if (moment.LastActivity is { } last && last <= moment.Now
            && moment.Now - last < Recent)
            return Busy;
        // Recent use outranks the open window. With the window open and the last use 30 s ago the
        // pace is Busy (3 s). At exactly 60 s the use no longer counts, because the test is
        // strict, and the pace becomes Watched (15 s).
        if (!moment.WindowOpen) return Background;
        return Watched;
    }

    /// <summary>
    ///     Whether the feed reads the drive while held for <paramref name="held" />:
    ///     when not held at all, or held for one of the reasons that
    ///     leave the reading standing.
    /// </summary>
    public static bool Reads(PauseReason? held) => held is null or PauseReason.Solving
        or PauseReason.Playing or PauseReason.Sorting or PauseReason.Writing;
}
