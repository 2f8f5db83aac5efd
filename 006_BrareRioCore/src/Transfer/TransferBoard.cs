namespace BrareRio.Core.Transfer;

public enum TransferDirection
{
    Upload,
    Download,
}

/// <summary>One transfer under way: <see cref="Bytes"/> of <see cref="Total"/> moved so far.</summary>
public sealed record TransferItem
{
    public Guid Id { get; init; }

    public TransferDirection Direction { get; init; }

    public string Name { get; init; } = "";

    /// <summary>Relative to the sync root.</summary>
    public string Path { get; init; } = "";

    public long Bytes { get; init; }

    public long? Total { get; init; }
}

/// <summary>What is moving now, for the window; <see cref="Changed"/> fires on each start, step and end.</summary>
public sealed class TransferBoard
{
    private readonly Lock _gate = new();
    private readonly List<TransferTicket> _moving = [];

    public event EventHandler? Changed;

    public TransferTicket Start(TransferDirection direction, string name, string path, long size)
    {
        var ticket = new TransferTicket(this, new TransferItem
        {
            Id = Guid.NewGuid(),
            Direction = direction,
            Name = name,
            Path = path,
            Total = size,
        });
        lock (_gate) _moving.Add(ticket);
        Changed?.Invoke(this, EventArgs.Empty);
        return ticket;
    }

    public IReadOnlyList<TransferItem> Snapshot()
    {
        lock (_gate) return _moving.Select(t => t.Item).ToList();
    }

    internal void Moved() => Changed?.Invoke(this, EventArgs.Empty);

    internal void Ended(TransferTicket ticket)
    {
        bool removed;
        lock (_gate) removed = _moving.Remove(ticket);
        if (removed) Changed?.Invoke(this, EventArgs.Empty);
    }
}

/// <summary>A transfer's place on the board: reports the bytes done so far, and leaves the board when disposed.</summary>
public sealed class TransferTicket : IProgress<long>, IDisposable
{
    private readonly TransferBoard _board;
    private TransferItem _item;

    internal TransferTicket(TransferBoard board, TransferItem item)
    {
        _board = board;
        _item = item;
    }

    internal TransferItem Item => Volatile.Read(ref _item);

    public void Report(long value)
    {
        Volatile.Write(ref _item, Item with { Bytes = value });
        _board.Moved();
    }

    public void Dispose() => _board.Ended(this);
}
