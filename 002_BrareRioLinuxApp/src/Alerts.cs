using BrareRio.Core.Index;
using BrareRio.Linux.Engine;
using BrareRio.Linux.Engine.Backups;

namespace BrareRio.Linux.App;

/// <summary>
/// When each notice is due, from what the service shows at every beat. A notice is said once per
/// change: a state that stays the same says nothing more, and the counts a fresh process reads
/// for the first time are where it starts from, not news.
/// </summary>
public sealed class Alerts
{
    /// <summary>Free space on the folder's disk below this is low.</summary>
    public const long DiskLowBytes = 1L << 30;

    private readonly List<Func<TrayStrings, string>> _due = [];

    // What the activity lines of the current pass add up to, said when the pass settles.
    private int _sent, _received, _backedUp, _conflicts, _uploadsFailed;

    private int? _unsyncable, _restorations, _backupPending;
    private bool _quotaTight, _quotaFull, _ended, _suspended, _diskLow;
    private readonly Dictionary<long, bool> _backupsRun = [];

    // The download refusal, said once for each deadline it names.
    private (bool Refused, DateTimeOffset? DeleteAt, DateTimeOffset? DownloadUntil) _downloads;
    private bool _downloadsSaid = true;

    public void Saw(ActivityRecord line)
    {
        ArgumentNullException.ThrowIfNull(line);
        if (line.Direction == ActivityDirection.Conflict) _conflicts++;
        else if (line.Kind is ActivityKind.Added or ActivityKind.Updated)
        {
            if (line.Direction == ActivityDirection.Down) _received += line.Succeeded ? 1 : 0;
            else if (line.Succeeded) _sent++;
            else _uploadsFailed++;
        }
    }

    public void Saw(SyncStatus status)
    {
        ArgumentNullException.ThrowIfNull(status);
        // A pass settles when the service is not working: what it did is said then, once, even
        // when it began and ended between two beats, or ran under a standing error.
        if (status.Activity != SyncActivity.Working)
        {
            var (sent, received, backedUp, conflicts, failed) = (_sent, _received, _backedUp, _conflicts, _uploadsFailed);
            if (conflicts > 0) _due.Add(strings => strings.Conflicts(conflicts));
            if (failed > 0) _due.Add(strings => strings.UploadsFailed(failed));
            if (status.Activity == SyncActivity.UpToDate && sent + received + backedUp > 0)
                _due.Add(strings => strings.SyncFinished(sent, received, backedUp));
            (_sent, _received, _backedUp, _conflicts, _uploadsFailed) = (0, 0, 0, 0, 0);
        }

        var unsyncable = status.Tally.Unsyncable;
        if (unsyncable > _unsyncable) _due.Add(strings => strings.Unsyncables(unsyncable));
        _unsyncable = unsyncable;

        // A full space outranks a nearly full one; each is said when it starts.
        var full = status.AccountHold == PauseReason.QuotaFull || status.QuotaBytes > 0 && status.Fullness >= 1;
        var fullness = status.Fullness;
        if (full && !_quotaFull) _due.Add(strings => strings.QuotaFull);
        else if (!full && status.QuotaIsTight && !_quotaTight) _due.Add(strings => strings.QuotaNearlyFull(fullness));
        (_quotaFull, _quotaTight) = (full, status.QuotaIsTight || full);
    }

    /// <summary>
    /// A session the server ended is said when it ends; one remembered from an earlier run was
    /// said then.
    /// </summary>
    public void SawAccount(string? trouble, PauseReason? hold, bool signInEndRemembered)
    {
        var ended = trouble == "session_ended" && !signInEndRemembered;
        if (ended && !_ended) _due.Add(strings => strings.SessionEnded);
        _ended = ended;
        var suspended = hold == PauseReason.AccountSuspended;
        if (suspended && !_suspended) _due.Add(strings => strings.AccountSuspended);
        _suspended = suspended;
    }

    public void SawRestorations(int restorations)
    {
        if (restorations > _restorations) _due.Add(strings => strings.CatalogRestored);
        _restorations = restorations;
    }

    public void SawDownloads(bool refused, DateTimeOffset? graceDeleteAt, DateTimeOffset? graceDownloadUntil)
    {
        var downloads = (refused, refused ? graceDeleteAt : null, refused ? graceDownloadUntil : null);
        if (downloads != _downloads) _downloadsSaid = !refused;
        _downloads = downloads;
    }

    /// <summary>
    /// The refused downloads, once for each deadline; shown whether notices are on or off, since
    /// files that will not open want explaining.
    /// </summary>
    public string? DownloadsRefused(TrayStrings strings)
    {
        ArgumentNullException.ThrowIfNull(strings);
        if (_downloadsSaid) return null;
        _downloadsSaid = true;
        return strings.DownloadsRefused(_downloads.DeleteAt);
    }

    /// <summary>A folder's first backup is said when it finishes; several at once are said together.</summary>
    public void Saw(IReadOnlyList<BackupFolder> backups)
    {
        ArgumentNullException.ThrowIfNull(backups);
        var done = new List<string>();
        foreach (var folder in backups)
        {
            var run = folder.LastRunAt is not null;
            if (run && _backupsRun.TryGetValue(folder.Id, out var before) && !before) done.Add(folder.Name);
            _backupsRun[folder.Id] = run;
        }

        if (done.Count == 1) _due.Add(strings => strings.BackupDone(done[0]));
        else if (done.Count > 1) _due.Add(strings => strings.BackupsDone(done.Count));
    }

    /// <summary>What leaves the backup queue counts as backed up in the current pass.</summary>
    public void SawBackupPending(int pending)
    {
        if (pending < _backupPending) _backedUp += _backupPending.Value - pending;
        _backupPending = pending;
    }

    /// <summary>Low space is said when it becomes low, and again only after it had twice the bound free.</summary>
    public void SawDisk(long available, long total)
    {
        if (total <= 0) return;
        if (available < DiskLowBytes && !_diskLow) _due.Add(strings => strings.DiskLow(available));
        _diskLow = available < DiskLowBytes || _diskLow && available < 2 * DiskLowBytes;
    }

    /// <summary>The notices due since the last call, in the order they arose; null when none is.</summary>
    public IReadOnlyList<string>? Due(TrayStrings strings)
    {
        ArgumentNullException.ThrowIfNull(strings);
        if (_due.Count == 0) return null;
        var lines = _due.Select(notice => notice(strings)).ToList();
        _due.Clear();
        return lines;
    }

    /// <summary>Drops what is due, with notices turned off; the states seen stay, so nothing is said late.</summary>
    public void Clear()
    {
        _due.Clear();
        (_sent, _received, _backedUp, _conflicts, _uploadsFailed) = (0, 0, 0, 0, 0);
    }
}
