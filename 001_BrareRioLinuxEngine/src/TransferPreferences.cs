namespace BrareRio.Linux.Engine;

/// <summary>
/// Standing instructions the engine reads to decide whether, and where,
/// a transfer may run — the condition gate, carried as configuration
/// rather than hard-wired. Both switches are off by default: transfers
/// proceed on any network and with normal power behaviour. A host opts
/// into deferral by switching a flag.
/// </summary>
public sealed record TransferPreferences
{
    /// <summary>Defer transfers on a metered connection.</summary>
    public bool OnMeteredConnections { get; init; }
    /// <summary>Defer transfers while energy-saving (battery) is on.</summary>
    public bool WhileSavingEnergy { get; init; }
}
