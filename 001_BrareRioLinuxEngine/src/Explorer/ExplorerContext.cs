using BrareRio.Core.Api;
using BrareRio.Core.Index;

namespace BrareRio.Linux.Engine.Explorer;

/// <summary>
/// The world the explorer actions may inspect: injected, dependencies in and behaviour out,
/// so every decision is exercised by tests without the indexed database or a desktop.
/// </summary>
public sealed record ExplorerContext
{
    /// <summary>The root of the synced folder.</summary>
    public required string Root { get; init; }

    /// <summary>The configured server.</summary>
    public required Uri Drive { get; init; }

    /// <summary>
    /// The locale the answers are worded in: <c>"en"</c> for English, anything else,
    /// <see langword="null"/> included, for French.
    /// </summary>
    public required string? Locale { get; init; }

    /// <summary>The state of things as the daemon publishes it: signed out, suspended...</summary>
    public required Func<CancellationToken, Task<ExplorerReadiness>> Ready { get; init; }

    /// <summary>The indexed entry registered at this path, if any.</summary>
    public required Func<string, IndexedEntry?> Find { get; init; }

    /// <summary>Asks the daemon to create the item's share link.</summary>
    public required Func<Guid, CancellationToken, Task<ShareLink>> CreateLink { get; init; }

    /// <summary>Whether the drive answers, as the engine last found it.</summary>
    public required Func<ExplorerOnline> Online { get; init; }

    /// <summary>The clock.</summary>
    public Func<DateTimeOffset> Now { get; init; } = () => DateTimeOffset.UtcNow;
}

/// <summary>What the engine knows of the drive's reach: false once it has found the drive unreachable.</summary>
public readonly record struct ExplorerOnline(bool ExchangeReachable);
