using System;

namespace BrareRio.Linux.Engine;

/// <summary>
///     What the feed's timing has to know: the current time, when
///     something last used the drive, whether the window is open, and whether
///     the session is locked or energy is being saved.
/// </summary>
public readonly record struct FeedMoment
{
    /// <summary>The current time.</summary>
    public DateTimeOffset Now { get; init; }

    /// <summary>When something last used the drive, or null when nothing has.</summary>
    public DateTimeOffset? LastActivity { get; init; }

    /// <summary>Whether the window is open.</summary>
    public bool WindowOpen { get; init; }

    /// <summary>Whether the session is locked.</summary>
    public bool SessionLocked { get; init; }

    /// <summary>Whether an energy-saving profile is active.</summary>
    public bool SavingEnergy { get; init; }
}
