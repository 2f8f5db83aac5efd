namespace BrareRio.Linux.Engine;

using System.Diagnostics;

using BrareRio.Core.Storage;

/// Facts the sweeper recorded about itself (<see cref="StorageSchema.Meta.LastSweep"/>).
public sealed record SweepFacts(DateTimeOffset At, long Milliseconds, int Examined, int Queued, int Held, int Refused, int LongPaths);

/// Facts the remote follower recorded about itself (<see cref="StorageSchema.Meta.LastFeed"/>). An empty <see cref="Error"/> means the pass came back.
public sealed record FeedFacts(DateTimeOffset At, long Milliseconds, int Pages, int Changes, string Error);

/// How sync is currently going: standing state, what is outstanding, whether anything failed, and the last pass. One read of SQLite, no network.
public sealed record SyncStatus
{
    /// <summary>
    /// Tally is left at its default and no reason or quota is set, so Activity alone marks this
    /// state.
    /// </summary>
    public static SyncStatus SignedOut { get; } = new() { Activity = SyncActivity.SignedOut };

    public required SyncActivity Activity { get; init; }
    public Core.Index.SyncTally Tally { get; init; }

    /// What held work back, where the activity is naming a cause. The same reason the Windows tray says.
    public PauseReason? Because { get; init; }

    /// The quota figures Settings overlays: what eats the account once shares are counted, and the ceiling when the host knows one.
    public long UsedBytes { get; init; }
    /// <summary>
    /// A quota of zero or less makes Fullness 0 whatever is used. 9 GB of 10 GB gives 0.9, which
    /// already counts as tight, and 12 GB of 10 GB clamps to 1.
    /// </summary>
    public long QuotaBytes { get; init; }

    /// Why the account itself refuses work, where it does. Independent of Because: this is the account telling sync to stop, and it holds
    /// whatever the schedule or a hand pause would.
    public PauseReason? AccountHold { get; init; }

    /// How full the place the drive sits is, between 0 and 1, or 0 when the host does not know its own size. On a managed personal account
    /// this is the whole account, because that is what it is.
    public double Fullness => QuotaBytes <= 0 ? 0 : Math.Clamp((double)UsedBytes / QuotaBytes, 0, 1);

    /// True past the last tenth, where one more upload is what frees the local store overnight. Nine in ten is a fact to say, not a reason to
    /// stop: the contract is to reduce, and "it uploads until it runs out of room" is what the sweeper already did before it had a word.
    public bool QuotaIsTight => Fullness is >= 0.9;

    /// A status from the numbers the tray has: the queue, the conditions, the hand, and the account. Order matters and mirrors
    /// LinuxTray.VerdictInputs: broken outranks paused, and asleep outranks work that loops until then. The account outranks the schedule
    /// because no amount of the right moment changes what the account will accept, but it still names the schedule when both apply.
    public static SyncStatus Of(Core.Index.SyncTally tally, TransferConditions conditions, TransferPreferences preferences, long usedBytes = 0, long quotaBytes = 0, bool paused = false, PauseReason? account = null)
    {
        ArgumentNullException.ThrowIfNull(preferences);
        // The conditional binds loosest. A hand pause wins outright, then the conditions, and the
        // account hold only fills in when the conditions raise none.
        PauseReason? held = paused ? PauseReason.ByHand : conditions.Held(preferences) ?? account;

        // A hold that only pressing the button would fix, standing while nothing is waiting: a paused product with a clean queue.
        if (held is PauseReason.ByHand or PauseReason.Overnight && tally.Outstanding == 0)
        {
            held = null;
        }

        SyncActivity activity = Decide(tally, held);
        return new SyncStatus
        {
            Activity = activity,
            Tally = tally,
            Because = activity is SyncActivity.Paused or SyncActivity.Offline ? held : null,
            UsedBytes = usedBytes,
            QuotaBytes = quotaBytes,
            AccountHold = account,
        };
    }

    private static SyncActivity Decide(Core.Index.SyncTally tally, PauseReason? held)
    {
        // Failures outrank every hold. An offline or paused client with a failed item still reads
        // Error, and Because stays null.
        if (tally.Failed > 0 || tally.Unsyncable > 0)
        {
            return SyncActivity.Error;
        }

        if (held is PauseReason.Offline)
        {
            return SyncActivity.Offline;
        }

        if (held is not null)
        {
            return SyncActivity.Paused;     // By hand or by night. Named on the line.
        }

        return tally.Outstanding > 0 ? SyncActivity.Working : SyncActivity.UpToDate;
    }
}
