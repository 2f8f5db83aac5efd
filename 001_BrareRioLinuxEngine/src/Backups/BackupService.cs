using System.Globalization;
using BrareRio.Core.Engine;

namespace BrareRio.Linux.Engine.Backups;

/// <summary>Puts chosen folders on the server (Sauvegardes/&lt;device&gt;/&lt;name&gt;), owns one engine per
/// enabled folder and the durable list, behind the <see cref="IBackupService">facade</see>. The List()
/// the UI asks is a snapshot; the Changed event tells it to ask again, and bursts of saves (the state
/// table lands a few hundred times a minute during a backup) coalesce into one raise every 250 ms
/// instead of going silent.</summary>
public sealed class BackupService : IBackupService, IDisposable
{
    private const int UploadSlots = 2;
    private const long MaxFileBytes = 10L * 1024 * 1024 * 1024;
    private static readonly TimeSpan ChangedEvery = TimeSpan.FromMilliseconds(250);
    private static readonly string[] BackupExclusions = ["node_modules", ".git", "AppData"];

    // A first backup must not plan past what it brings in: budgeting each one by the free space at
    // that instant would let two new folders each fit while together they cannot. What a first
    // backup leaves is the room for the next: the room it was measured against minus its size, plus
    // whatever free space appeared since, until every first backup under way has finished.
    private static readonly TimeSpan EstimateKeptFor = TimeSpan.FromMinutes(2);
    private long _ceiling;
    private long _ceilingAt;

    private readonly BackupContext _context;
    private readonly Lock _gate = new();
    private readonly BackupStore _store;
    private readonly SyncExclusions _exclusions;
    /// <summary>
    /// One semaphore of two slots is shared by every engine.
    /// </summary>
    private readonly SemaphoreSlim _slots = new(UploadSlots, UploadSlots);
    private readonly RemoteFolders _folders = new();
    private readonly Dictionary<long, BackupEngine> _engines = [];
    /// <summary>
    /// Keys are canonical paths compared ignoring case, matching BackupPaths.Same.
    /// </summary>
    private readonly Dictionary<string, (BackupEstimate Estimate, long At)> _estimates =
        new(StringComparer.OrdinalIgnoreCase);
    private readonly HashSet<long> _firstBackups = [];
    private readonly string _device;
    private readonly Timer _changedTimer;
    private readonly Lock _signal = new();
    private bool _changedScheduled;
    private long _lastChangedAt;
    private IReadOnlyList<BackupFolder> _lastShown = [];

    private BackupList _list;
    private bool _started;
    private bool _disposed;

    /// <summary>What the computer's language is at the moment the answer is needed — read fresh each
    /// time, because asking once when the list was built answered for everything after, even
    /// twenty minutes later.</summary>
    public Func<string> Language { get; init; } = KnownFolders.SessionLanguage;

    /// <summary>Calm-down delay for the live watcher, 2 s by default. Still settable from code (a test
    /// that waits on it in real time needs it shorter).</summary>
    public TimeSpan QuietFor { get; init; } = TimeSpan.FromSeconds(2);

    public BackupService(BackupContext context)
    {
        ArgumentNullException.ThrowIfNull(context);
        _context = context;
        _store = new BackupStore(context.Index);
        _list = _store.Load();
        // "PC" is used when the device name gives nothing usable.
        _device = BackupEngine.Clean(context.DeviceName, "PC");
        // Blank entries are dropped, and duplicates are removed ignoring case.
        _exclusions = new SyncExclusions(SyncExclusions.Default
            .Concat(BackupExclusions)
            .Concat(context.Exclusions.Where(p => !string.IsNullOrWhiteSpace(p)))
            .Distinct(StringComparer.OrdinalIgnoreCase));
        // Created disarmed; only Touch arms it, once at a time.
        _changedTimer = new Timer(_ => RaiseChanged(), null, Timeout.Infinite, Timeout.Infinite);
    }

    /// <summary>Raised whenever the picture changed (an engine put a different state on its folder,
    /// one was added or removed); the list is read again then, at most once per 250 ms.</summary>
    public event EventHandler? Changed;

    public BackupTally Tally
    {
        get
        {
            using (_gate.EnterScope())
            {
                int pending = 0, failed = 0;
                foreach (var record in _list.Items)
                {
                    // Disabled folders and folders without an engine add nothing to the tally.
                    if (record.Enabled && _engines.TryGetValue(record.Id, out var engine))
                    {
                        pending += engine.Pending;
                        failed += engine.Failed;
                    }
                }
                return new BackupTally(pending, failed);
            }
        }
    }

    public IReadOnlyList<BackupFolder> List()
    {
        using (_gate.EnterScope())
        {
            List<BackupFolder> result = [];
            result.AddRange(_list.Items.Select(Describe));
            return result;
        }
    }

    /// <summary>What the folders-picker offers: the standard ones, resolved in the user's language
    /// at this moment, those already added shown as added rather than hidden. This is a service
    /// method and not a <see cref="KnownFolders"/> call on UI because which are added is this
    /// object's memory.</summary>
    public IReadOnlyList<KnownFolder> Suggestions()
    {
        List<string> added;
        // Only the paths are copied under the gate. Folders are resolved outside it.
        using (_gate.EnterScope()) added = _list.Items.Select(r => r.LocalPath).ToList();
        List<KnownFolder> result = [];
        result.AddRange(KnownFolders.Resolve(Language()).Select(k => new KnownFolder(
            k.Name, k.Label, k.Path, added.Exists(p => BackupPaths.Same(p, k.Path)))));
        return result;
    }

    /// <summary>Adds the folder for saving. The default name is the standard label of a standard
    /// folder (Bureau/Documents/Images/Téléchargements/Musique/Vidéos), else the folder's own
    /// name. The verdict (no overlap with the synced tree or another backup), the list and the
    /// engine all under one lock, so two simultaneous adds of the same place cannot both pass.
    /// A first backup is measured before that, because how big it is decides the next one: a
    /// second one planned against room the first would never leave could not fit once the first
    /// is in. A backup brought back keeps the folder it had and is not measured again.</summary>
    public BackupFolder Add(string localPath)
    {
        ArgumentNullException.ThrowIfNull(localPath);
        string canonical = BackupPaths.Canonical(localPath);
        // "Dossier" is used when neither the label nor the file name gives a usable name, as for a
        // drive root.
        string name = BackupEngine.Clean(KnownFolders.Resolve(Language())
            .Where(k => BackupPaths.Same(k.Path, canonical))
            .Select(k => k.Label)
            .FirstOrDefault()
            ?? Path.GetFileName(canonical), "Dossier");
        bool existing;
        long cost;
        BackupRecord record;
        BackupEngine? engine;
        using (_gate.EnterScope())
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            string? refusal = BackupPaths.Refusal(canonical, _context.SyncRoot,
                _list.Items.Select(r => r.LocalPath));
            if (refusal is not null) throw new BackupRefusedException(refusal);
            // A path found among the tombstones counts as brought back. It costs nothing here and
            // takes no hold.
            existing = _list.Removed.Any(t => BackupPaths.Same(t.LocalPath, canonical));
        }
        // Measured outside the gate because a scan can be long. That is why the refusal is checked
        // again below.
        cost = existing ? 0 : FirstBackupBytes(canonical);
        engine = null;
        using (_gate.EnterScope())
        {
            // Checked again: the list may have changed while the folder was being measured.
            ObjectDisposedException.ThrowIf(_disposed, this);
            string? refusal = BackupPaths.Refusal(canonical, _context.SyncRoot,
                _list.Items.Select(r => r.LocalPath));
            if (refusal is not null) throw new BackupRefusedException(refusal);
            (long room, long available) = Room();
            if (!existing && cost > room)
                throw new BackupRefusedException("no_space");
            record = new BackupRecord
            {
                Id = _list.NextId,
                LocalPath = canonical,
                Name = name,
                RemoteName = RemoteNameFor(name, canonical),
            };
            // A state left under this number belongs to something sent before (an earlier list, or a
            // state file left from before a reinstall): the new folder starts without it.
            BackupEngine.DeleteIndex(_context.StateFolder, record.Id);
            _list = _list with
            {
                NextId = record.Id + 1,
                Items = [.. _list.Items, record],
                Removed = [.. _list.Removed.Where(t => !BackupPaths.Same(t.LocalPath, canonical))],
            };
            _store.Save(_list);
            if (!existing) Hold(record.Id, room, available, cost);
            if (_started) engine = TryEngine(record);
        }
        engine?.Start();
        Journal.Note("backup", "#" + record.Id.ToString(CultureInfo.InvariantCulture) + " added");
        Touch();
        // Describe reads the engine table, so it needs the gate.
        using (_gate.EnterScope()) return Describe(record);
    }

    /// <summary>Takes a folder out of the backup (stops watching it). The files already sent stay
    /// on the server (the user can empty them from the backup folder in Mon Drive).</summary>
    public void Remove(long id)
    {
        BackupEngine? engine;
        using (_gate.EnterScope())
        {
            BackupRecord record = Find(id) ?? throw new BackupRefusedException("unknown_backup");
            BackupTombstone gone = new() { LocalPath = record.LocalPath, RemoteName = record.RemoteName };
            _list = _list with
            {
                Items = [.. _list.Items.Where(r => r.Id != id)],
                Removed = [.. _list.Removed.Where(t => !BackupPaths.Same(t.LocalPath, record.LocalPath))
                    .Append(gone).TakeLast(BackupList.TombstoneCap)],
            };
            _store.Save(_list);
            _engines.Remove(id, out engine);
        }
        // Disposed outside the gate, and before its state is deleted.
        engine?.Dispose();
        // Its bookkeeping with it: what it brought with it is still on the server, and what is
        // missing locally stays missing.
        BackupEngine.DeleteIndex(_context.StateFolder, id);
        Journal.Note("backup", "#" + id.ToString(CultureInfo.InvariantCulture) + " removed");
        Touch();
    }

    public void SetEnabled(long id, bool enabled)
    {
        BackupEngine? stopped = null;
        BackupEngine? started = null;
        using (_gate.EnterScope())
        {
            BackupRecord record = Find(id) ?? throw new BackupRefusedException("unknown_backup");
            // Setting the same value saves nothing and raises nothing.
            if (record.Enabled == enabled) return;
            Replace(record with { Enabled = enabled });
            if (!enabled)
            {
                // The record now describes as Paused, whether or not an engine was running.
                _engines.Remove(id, out stopped);
            }
            else if (_started)
            {
                // record still holds the old Enabled value, so the engine is given the enabled
                // copy.
                started = TryEngine(record with { Enabled = true });
            }
        }
        stopped?.Dispose();
        started?.Start();
        Touch();
    }

    // A folder already in the list is measured against the free space now; a path only being looked
    // at is measured against the room left by the first backups still under way.
    public Task<BackupEstimate> EstimateAsync(long id, CancellationToken cancellationToken = default)
    {
        string path;
        using (_gate.EnterScope()) path = (Find(id) ?? throw new BackupRefusedException("unknown_backup")).LocalPath;
        // added: true measures against free space now, not the room left by first backups.
        return Task.Run(() => Estimate(path, added: true, cancellationToken), cancellationToken);
    }

    public Task<BackupEstimate> EstimateAsync(string localPath, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(localPath);
        string canonical = BackupPaths.Canonical(localPath);
        using (_gate.EnterScope())
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            string? refusal = BackupPaths.Refusal(canonical, _context.SyncRoot,
                _list.Items.Select(r => r.LocalPath));
            if (refusal is not null) throw new BackupRefusedException(refusal);
        }
        // Kept, so the Add that follows this answer judges the same size it was shown.
        return Task.Run(() => Remembered(canonical, Estimate(canonical, added: false, cancellationToken)),
            cancellationToken);
    }

    /// <summary>Counts what a backup of the folder would send; files above 10 GiB are not sent and
    /// are counted apart. An added folder is measured against the free space now, one still being
    /// looked at against <see cref="Room"/>.</summary>
    private BackupEstimate Estimate(string path, bool added, CancellationToken cancellationToken)
    {
        // Only a missing folder refuses here. Other source troubles still get an estimate.
        if (BackupPaths.SourceTrouble(path) == "not_found") throw new BackupRefusedException("not_found");
        int files = 0, tooLarge = 0;
        long bytes = 0;
        foreach (DiskItem item in new DiskScanner(path, _exclusions).Scan(null, cancellationToken))
        {
            // Folders and entries not present on disk add nothing.
            if (item.IsDirectory || !item.OnDisk) continue;
            // Strictly greater, so a file of exactly 10 GiB is still counted and sent.
            if (item.Size > MaxFileBytes)
            {
                tooLarge++;
            }
            else
            {
                files++;
                bytes += item.Size;
            }
        }
        long available;
        if (added) available = _context.AvailableBytes();
        else using (_gate.EnterScope()) available = Room().Room;
        // Oversized files are outside Bytes, so they never make a folder not fit.
        return new BackupEstimate(files, bytes, available, bytes <= available, tooLarge);
    }

    /// <summary>Keeps what was measured for the folder just measured: the Add with that same path
    /// is the next thing asked, and need not measure it again.</summary>
    private BackupEstimate Remembered(string canonical, BackupEstimate estimate)
    {
        using (_gate.EnterScope()) _estimates[canonical] = (estimate, Environment.TickCount64);
        return estimate;
    }

    /// <summary>What a first backup of the folder costs: what was measured for the same path within
    /// <see cref="EstimateKeptFor"/>, else measured as it stands, so the answer and what Add then
    /// checks come from the same tree.</summary>
    private long FirstBackupBytes(string canonical)
    {
        using (_gate.EnterScope())
        {
            // The entry is removed whether it is fresh or stale, so a measurement serves at most
            // one Add. TickCount64 does not go back when the clock is changed.
            if (_estimates.Remove(canonical, out var kept)
                && Environment.TickCount64 - kept.At < EstimateKeptFor.TotalMilliseconds)
                return kept.Estimate.Bytes;
        }
        return Estimate(canonical, added: false, CancellationToken.None).Bytes;
    }

    /// <summary>How much a backup asking now may count on the computer having. Holders whose first
    /// backup finished, or which were removed, give the space back; the rest reserve theirs on
    /// top of what is free now. Caller holds <see cref="_gate"/>.</summary>
    private (long Room, long Available) Room()
    {
        long available = _context.AvailableBytes();
        // Holders that finished, were disabled or were removed drop out here. Once none are left,
        // the room is plain free space.
        _firstBackups.RemoveWhere(id => !Sending(id));
        if (_firstBackups.Count == 0) return (available, available);
        // Free space that appeared since the last hold is added to what that hold left. For
        // example, with 70 GB left when 100 GB was free, 110 GB free now gives a room of 80 GB,
        // and 90 GB free now gives 70 GB.
        long grown = available > _ceilingAt ? available - _ceilingAt : 0;
        // Clamped so that a huge ceiling plus growth cannot overflow past long.MaxValue.
        long room = _ceiling > long.MaxValue - grown ? long.MaxValue : _ceiling + grown;
        // The room never exceeds what is actually free now, even if the ceiling is higher.
        return (Math.Min(available, room), available);
    }

    /// <summary>What a first backup leaves for the backups which follow: the room it was measured
    /// against minus its size, and the free space seen then. Caller holds
    /// <see cref="_gate"/>.</summary>
    private void Hold(long id, long room, long available, long bytes)
    {
        _firstBackups.Add(id);
        // Each hold overwrites the last one, and the room it is given already has earlier holds
        // taken off. So with 100 GB free, a 30 GB backup leaves 70 GB, and a 20 GB backup measured
        // against that leaves 50 GB.
        _ceiling = room - bytes;
        _ceilingAt = available;
    }

    /// <summary>Still a first backup somewhere: enabled, and neither its engine nor the list's stamp
    /// records a finished run (the engine is not made until <see cref="StartAsync"/>, so a backup
    /// before then cannot be found through it alone). Caller holds <see cref="_gate"/>.</summary>
    private bool Sending(long id)
    {
        BackupRecord? record = Find(id);
        // A finished run shows on either stamp. The record's stamp also covers the time before any
        // engine exists.
        return record is { Enabled: true, LastRunAt: null }
            && (!_engines.TryGetValue(id, out var engine) || engine.LastRunAt is null);
    }

    public Task StartAsync(CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        List<BackupEngine> starting = [];
        using (_gate.EnterScope())
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            // Calling StartAsync a second time does nothing.
            if (_started) return Task.CompletedTask;
            _started = true;
            foreach (var record in _list.Items.Where(r => r.Enabled))
            {
                var engine = TryEngine(record);   // a bad folder must not keep the others from watching
                if (engine is not null) starting.Add(engine);
            }
        }
        foreach (var engine in starting) engine.Start();
        Touch();
        return Task.CompletedTask;
    }

    /// <summary>Forwards server deletes to every running backup's engine (see
    /// <see cref="BackupEngine.ServerTrashed"/>).</summary>
    public void ServerTrashed(IReadOnlyCollection<Guid> entryIds)
    {
        ArgumentNullException.ThrowIfNull(entryIds);
        if (entryIds.Count == 0) return;
        List<BackupEngine> engines;
        // Copied under the gate; the engines are called after it is released.
        using (_gate.EnterScope()) engines = _engines.Values.ToList();
        foreach (var engine in engines) engine.ServerTrashed(entryIds);
    }

    /// <summary>Reruns every running backup's scan now (see <see cref="BackupEngine.Nudge"/>).</summary>
    public void Nudge()
    {
        using (_gate.EnterScope()) foreach (var engine in _engines.Values) engine.Nudge();
    }

    public Task RunNowAsync(long id, CancellationToken cancellationToken = default)
    {
        BackupEngine? engine = null;
        using (_gate.EnterScope())
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            BackupRecord record = Find(id) ?? throw new BackupRefusedException("unknown_backup");
            if (record.Enabled) engine = Engine(record);
        }
        return engine?.RunNowAsync(cancellationToken) ?? Task.CompletedTask;
    }

    public void Dispose()
    {
        List<BackupEngine> engines;
        using (_gate.EnterScope())
        {
            // A second Dispose does nothing.
            if (_disposed) return;
            _disposed = true;
            engines = _engines.Values.ToList();
            _engines.Clear();
        }
        foreach (var engine in engines) engine.Dispose();
        // After the engines: a pass finishing right now may still be asking for a message.
        using (_signal.EnterScope()) _changedTimer.Dispose();
        _slots.Dispose();
        _folders.Dispose();
    }

    /// <summary>Engine exists with the facade's shared context (device name, folders, limits). Caller holds <see cref="_gate"/>.</summary>
    private BackupEngine Engine(BackupRecord record)
    {
        if (!_engines.TryGetValue(record.Id, out var engine))
        {
            // Every engine gets the cleaned device name, so its server path matches the one
            // Describe shows.
            engine = new BackupEngine(
                _context with { DeviceName = _device },
                record,
                _exclusions,
                _slots,
                _folders,
                Touch,
                change => Remember(record.Id, change),
                QuietFor);
            _engines[record.Id] = engine;
        }
        return engine;
    }

    /// <summary>An engine that cannot even start is not a reason to lose the other folders' watchers:
    /// a path that vanished between "Add" and the facade starting (a drive that unmounted), an
    /// inotify quota, an index that cannot be opened. It is tried again the next time the service
    /// starts.</summary>
    private BackupEngine? TryEngine(BackupRecord record)
    {
        try { return Engine(record); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException
            or Microsoft.Data.Sqlite.SqliteException or InvalidOperationException)
        {
            Journal.Note("backup", "#" + record.Id.ToString(CultureInfo.InvariantCulture)
                + " cannot start: " + ex.GetType().Name);
            return null;
        }
    }

    /// <summary>An engine records its sending stamps on the list item going through here, so the
    /// card shows continuity before the next run and across restarts. A record removed in the
    /// meantime is not revived.</summary>
    private void Remember(long id, Func<BackupRecord, BackupRecord> change)
    {
        using (_gate.EnterScope())
        {
            // A removed record is not revived, and nothing is written after Dispose.
            if (_disposed || Find(id) is not { } current) return;
            BackupRecord updated = change(current);
            // An unchanged record is not saved again.
            if (updated != current) Replace(updated);
        }
        Touch();
    }

    private void Replace(BackupRecord record)
    {
        _list = _list with
        {
            Items = [.. _list.Items.Select(r => r.Id == record.Id ? record : r)],
        };
        _store.Save(_list);
    }

    private BackupRecord? Find(long id) => _list.Items.FirstOrDefault(r => r.Id == id);

    private string RemoteNameFor(string name, string localPath)
    {
        HashSet<string> taken = new(_list.Items.Select(r => r.RemoteName), StringComparer.OrdinalIgnoreCase);
        // Coming back onto the same place keeps the folder it had, unless a listed backup holds that
        // name now. Folders left behind by other removed places stay on the server until emptied,
        // so their names are not reused either.
        BackupTombstone? old = _list.Removed.LastOrDefault(t => BackupPaths.Same(t.LocalPath, localPath));
        // The old remote name is reused only if no listed backup holds it now.
        if (old is not null && !taken.Contains(old.RemoteName)) return old.RemoteName;
        taken.UnionWith(_list.Removed.Where(t => !BackupPaths.Same(t.LocalPath, localPath)).Select(t => t.RemoteName));
        // Names are compared ignoring case. For example, with "Documents" taken the result is
        // "Documents (2)", then "(3)".
        return Unique(name, taken);
    }

    private static string Unique(string name, HashSet<string> taken)
    {
        if (!taken.Contains(name)) return name;
        for (int n = 2; ; n++)
        {
            string trial = string.Create(CultureInfo.InvariantCulture, $"{name} ({n})");
            if (!taken.Contains(trial)) return trial;
        }
    }

    private BackupFolder Describe(BackupRecord record)
    {
        // A disabled record shows no engine counts, even if an engine is still in the table.
        BackupEngine? engine = record.Enabled && _engines.TryGetValue(record.Id, out var found) ? found : null;
        return new BackupFolder
        {
            Id = record.Id,
            Name = record.Name,
            LocalPath = record.LocalPath,
            // What the phrase says to the user: where the folder ends up on the server.
            RemotePath = $"Sauvegardes/{_device}/{record.RemoteName}",
            Enabled = record.Enabled,
            Phase = !record.Enabled ? BackupPhase.Paused : engine?.Phase ?? BackupPhase.Idle,
            Pending = engine?.Pending ?? 0,
            Failed = engine?.Failed ?? 0,
            LastRunAt = engine?.LastRunAt
                ?? (record.LastRunAt is { } at ? DateTimeOffset.FromUnixTimeMilliseconds(at) : null),
            Bytes = record.Bytes,
            Files = record.Files,
            Code = engine?.Code,
        };
    }

    /// <summary>At most one raise per <see cref="ChangedEvery"/>: the first touch arms a single
    /// trailing timer, and the touches that follow before it fires ride on it.</summary>
    private void Touch()
    {
        using (_signal.EnterScope())
        {
            // While a raise is pending, further touches add nothing.
            if (_disposed || _changedScheduled) return;
            _changedScheduled = true;
            // For example, 100 ms after the last raise the wait is 150 ms; after 300 ms it is
            // zero.
            TimeSpan since = TimeSpan.FromMilliseconds(Environment.TickCount64 - _lastChangedAt);
            TimeSpan wait = since >= ChangedEvery ? TimeSpan.Zero : ChangedEvery - since;
            _changedTimer.Change(wait, Timeout.InfiniteTimeSpan);
        }
    }

    private void RaiseChanged()
    {
        IReadOnlyList<BackupFolder> current;
        using (_signal.EnterScope())
        {
            // Cleared before List() is read, so a touch during the read arms another raise instead
            // of being lost.
            _changedScheduled = false;
            _lastChangedAt = Environment.TickCount64;
        }
        try { current = List(); }
        catch (ObjectDisposedException) { return; }   // Dispose came between the check and this
        using (_signal.EnterScope())
        {
            // A snapshot equal to the last one shown raises nothing.
            if (current.SequenceEqual(_lastShown)) return;
            _lastShown = current;
        }
        // A failing handler is logged on the timer thread and does not stop later raises.
        try { Changed?.Invoke(this, EventArgs.Empty); }
        catch (Exception ex) { Journal.Note("backup", "change notification failed: " + ex.GetType().Name); }
    }
}
