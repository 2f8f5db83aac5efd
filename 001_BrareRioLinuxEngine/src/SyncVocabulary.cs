namespace BrareRio.Linux.Engine;

/// <summary>What the scanner sees at one path: a relative path (backslash-separated), its kind,
/// size and last write (UTC), and whether its content is on this disk.</summary>
public sealed record DiskItem
{
    public required string Path { get; init; }
    public bool IsDirectory { get; init; }
    public long Size { get; init; }
    public DateTime MTime { get; init; }
    public bool OnDisk { get; init; }
}

/// <summary>What a disk write came to: done, put off because something held the item, or refused.</summary>
public enum DiskOutcome { Done, Busy, Refused }

/// <summary>What the planner does with one path once disk and index are compared.</summary>
public enum SyncAction
{
    /// <summary>Disk and index agree: nothing to do.</summary>
    None,
    /// <summary>New or changed on disk: sent up.</summary>
    QueueUpload,
    /// <summary>Changed on disk by its stamps, but the content could not be read to compare: sent up for the drive to confirm.</summary>
    ConfirmUpload,
    QueueRemoteRename,
    /// <summary>Gone from disk while the drive still has it unchanged: deleted on the drive.</summary>
    QueueRemoteDelete,
    /// <summary>Moved or renamed on disk: the move is sent up.</summary>
    QueueLocalMove,
    /// <summary>Already the same on both sides: the index takes the disk's item as synced.</summary>
    Adopt,
    /// <summary>Gone on both sides, or the index row stands for nothing: dropped.</summary>
    Forget,
    /// <summary>Changed on both sides: the disk's copy is set aside.</summary>
    Conflict,
    /// <summary>Cannot be reconciled; the decision carries the code.</summary>
    Error,
    /// <summary>Changed on the drive (or missing here while the drive has it): the disk is brought in line.</summary>
    MarkChanged,
    /// <summary>Moved on the drive: the disk's copy follows.</summary>
    ApplyLocalMove,
    /// <summary>Gone from the drive and unchanged here: the disk's copy goes.</summary>
    ApplyLocalDelete,
}

/// <summary>One decision of the <see cref="Reconciler"/>.</summary>
public sealed record SyncDecision(SyncAction Action, string? ErrorCode = null);

/// <summary>A name the disk holds that sync will not carry, with the reason's code.</summary>
public sealed record RefusedName(string Path, string Code);

/// <summary>Where the service stands in its life.</summary>
public enum SyncStage { Stopped, SignedOut, Connecting, Starting, Running }

/// <summary>Why transfers or the feed are held.</summary>
public enum PauseReason
{
    Offline,
    OverDataLimit,
    Roaming,
    Metered,
    SavingEnergy,
    ByHand,
    Overnight,
    QuotaFull,
    ReadOnly,
    AccountSuspended,
    Solving,
    Playing,
    Sorting,
    Writing,
}
