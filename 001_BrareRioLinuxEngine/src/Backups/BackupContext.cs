using BrareRio.Core.Api;
using BrareRio.Core.Index;
using BrareRio.Core.Transfer;

namespace BrareRio.Linux.Engine.Backups;

/// <summary>What every backup shares with the session it runs in: where the list and states are
/// kept, the name of this computer, the synced folder it must stay out of, and the drive.</summary>
public sealed record BackupContext
{
    /// <summary>The session's index: the list of backups is kept in its state table, and its
    /// entries tell which folder of the drive holds a name already taken.</summary>
    public required LocalIndex Index { get; init; }

    /// <summary>Names the folder under Sauvegardes this computer's backups go into.</summary>
    public required string DeviceName { get; init; }

    /// <summary>The user's exclusions, on top of the ones every backup has.</summary>
    public IReadOnlyList<string> Exclusions { get; init; } = [];

    /// <summary>Where each backup keeps its own state.</summary>
    public required string StateFolder { get; init; }

    /// <summary>The synced folder, which no backup may overlap; null when there is none.</summary>
    public string? SyncRoot { get; init; }

    /// <summary>How many bytes there is room for now.</summary>
    public required Func<long> AvailableBytes { get; init; }

    public required BrareRioClient Client { get; init; }

    /// <summary>Sends the files, at the session's upload limit.</summary>
    public required Uploader Uploader { get; init; }
}
