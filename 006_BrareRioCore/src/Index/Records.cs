namespace BrareRio.Core.Index;

/// <summary>One line of the activity log.</summary>
public sealed record ActivityRecord
{
    public string? Id { get; init; }
    public DateTimeOffset At { get; init; }
    public ActivityDirection Direction { get; init; }
    public ActivityKind Kind { get; init; }
    public Guid? EntryId { get; init; }
    public string Name { get; init; } = "";
    public string Path { get; init; } = "";
    public long? Size { get; init; }
    /// <summary>A line is a success unless it says otherwise.</summary>
    public bool Succeeded { get; init; } = true;
    public string? Code { get; init; }
}

/// <summary>How much is left to do and how much went wrong.</summary>
public readonly record struct SyncTally
{
    /// <summary>Operations queued and not given up, postponed ones aside.</summary>
    public int Pending { get; init; }
    /// <summary>Entries alive on the drive that are not yet on disk.</summary>
    public int Missing { get; init; }
    /// <summary>Entries that failed or conflict.</summary>
    public int Failed { get; init; }
    public int Unsyncable { get; init; }
    /// <summary>Operations postponed until the account takes them again.</summary>
    public int Queued { get; init; }
    public int Outstanding => Pending + Queued + Missing;
}

/// <summary>A queued rename or move, with its payload as stored.</summary>
public sealed record QueuedMove(Guid EntryId, string Payload);

/// <summary>An entry in a state someone must look at.</summary>
public sealed record IndexProblem(IndexedEntry Entry);
