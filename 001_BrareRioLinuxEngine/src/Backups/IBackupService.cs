namespace BrareRio.Linux.Engine.Backups;

/// <summary>The folder backups as the bridge, the status and the tray see them.</summary>
public interface IBackupService : IDisposable
{
    /// <summary>The list changed; read it again.</summary>
    event EventHandler? Changed;

    BackupTally Tally { get; }

    IReadOnlyList<BackupFolder> List();

    IReadOnlyList<KnownFolder> Suggestions();

    BackupFolder Add(string localPath);

    void Remove(long id);

    void SetEnabled(long id, bool enabled);

    Task<BackupEstimate> EstimateAsync(long id, CancellationToken cancellationToken = default);

    Task<BackupEstimate> EstimateAsync(string localPath, CancellationToken cancellationToken = default);

    void ServerTrashed(IReadOnlyCollection<Guid> entryIds);

    void Nudge();
}
