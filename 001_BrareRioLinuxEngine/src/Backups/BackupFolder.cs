/*
 * Immutable description of one backup folder; the required members must be set in the object
 * initializer, and with-expressions copy it with changes.
 */
using System.Diagnostics.CodeAnalysis;

namespace BrareRio.Linux.Engine.Backups;

public sealed record BackupFolder
{
    public required long Id { get; init; }
    public required string Name { get; init; }

    public required string LocalPath { get; init; }

    public required string RemotePath { get; init; }
    public required bool Enabled { get; init; }
    public required BackupPhase Phase { get; init; }
    /// <summary>
    /// Pending and Failed default to zero when omitted; the nullable members below stay null unless
    /// set.
    /// </summary>
    public int Pending { get; init; }
    public int Failed { get; init; }

    public DateTimeOffset? LastRunAt { get; init; }

    public long? Bytes { get; init; }

    public int? Files { get; init; }

    public string? Code { get; init; }
}
