namespace BrareRio.Linux.Engine;

/// <summary>Change feed against the conditions oracle; pushes nothing else.</summary>
public sealed class SystemConditions : IDisposable
{
    private static Func<TransferConditions>? _probe;

    private readonly EventHandler _relay;
    private bool _disposed;

    private static event EventHandler? Raised;

    public SystemConditions()
    {
        // Re-raise the shared signal as this instance's Changed; kept so Dispose removes exactly
        // this delegate.
        _relay = (_, _) => Changed?.Invoke(this, EventArgs.Empty);
        // The static event keeps this instance alive until Dispose.
        Raised += _relay;
    }

    /// <summary>Condition feed subscribers must keep up with.</summary>
    public event EventHandler? Changed;

    /// <summary>
    /// Reader the host registers at startup — the wiring point for an
    /// external oracle to ingest battery, network and profile truth
    /// in place of the local probes.
    /// </summary>
    public static Func<TransferConditions>? Probe
    {
        // Volatile so a probe registered on one thread is visible to others.
        get => Volatile.Read(ref _probe);
        set => Volatile.Write(ref _probe, value);
    }

    /// <summary>Sample current conditions; never throws.</summary>
    public static TransferConditions Read() =>
        Guarded(Probe ?? (static () => TransferConditions.Unknown));

    /// <summary>
    /// External-oracle ingestion point: call when conditions may have
    /// moved so held transfers re-check promptly rather than waiting
    /// for the next scheduling tick.
    /// </summary>
    public static void Notify() => Raised?.Invoke(null, EventArgs.Empty);

    internal static TransferConditions Guarded(Func<TransferConditions> probe)
    {
        ArgumentNullException.ThrowIfNull(probe);
        // Any probe failure but out-of-memory reads as Unknown, so callers never see an exception.
        try { return probe(); }
        catch (Exception error) when (error is not OutOfMemoryException)
        {
            return TransferConditions.Unknown;
        }
    }

    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;
        Raised -= _relay;
    }
}
