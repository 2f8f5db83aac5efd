using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using BrareRio.Core.Api;
using BrareRio.Core.Auth;
using BrareRio.Core.Engine;
using BrareRio.Core.Index;
using BrareRio.Core.Transfer;
using BrareRio.Linux.Engine.Backups;
using BrareRio.Linux.Engine.CloudFiles;
using BrareRio.Linux.Engine.FullCopy;

namespace BrareRio.Linux.Engine;

public sealed partial class SyncService : IDisposable
{
    /// <summary>The index's state table while an index is open: where the pause and the last sync are kept.</summary>
    private StateBag? state;

    /// <summary>Names another owner has been credited with under the root, never badged; none on this platform.</summary>
    private NameSet? _credited;

    /// <summary>The longest wait between two unattended starts.</summary>
    private static readonly TimeSpan RetryCeiling = TimeSpan.FromMinutes(15);

    /// <summary>Les noms que le dernier balayage a refusés (chemins tels que la page les montre), à ne pas badger.</summary>
    private sealed class RefusedNamesSeen(IReadOnlyList<RefusedName> refused)
    {
        public IEnumerable<string> Names() => refused.Select(name => name.Path.Split('/')[^1]);

        /// <summary>Their spellings as the disk may hold them, which compares names verbatim: composed and decomposed.</summary>
        public IEnumerable<string> UnderlyingSpellings() => Names()
            .SelectMany(name => new[] { name.Normalize(NormalizationForm.FormC), name.Normalize(NormalizationForm.FormD) })
            .Distinct(StringComparer.Ordinal);
    }

    /// <summary>
    /// Prend le dossier pour ce compte dans root.json. Faux quand un autre compte le tient : son
    /// arbre ne doit jamais atteindre le travail. Les deux chemins prennent la même revendication ;
    /// l'enregistrement de la plateforme vient en plus.
    /// </summary>
    private bool TakeRoot(Guid tenant, bool platform)
    {
        if (_owner.Claim(tenant, Root)) return true;
        Journal.Note("racine", platform ? "revendiquée par un autre compte (plateforme)" : "revendiquée par un autre compte");
        return false;
    }

    /// <summary>
    /// Crée le dossier s'il manque, et dit s'il vient d'être créé. Un dossier dont le parent a
    /// disparu est sur un disque absent : recréé, il se lirait comme tout supprimé.
    /// </summary>
    private bool MakeRoot()
    {
        if (Directory.Exists(Root)) return false;
        if (Path.GetDirectoryName(Root) is { Length: > 0 } parent && !Directory.Exists(parent))
        {
            throw new DriveFolderMissingException("the folder above the sync root is missing");
        }
        Directory.CreateDirectory(Root);
        Journal.Note("racine", "dossier créé");
        return true;
    }

    /// <summary>
    /// What the last run left on disk, read without starting and without writing: a remembered
    /// ending gives its stage, as a start finds it; otherwise the index of the account holding the
    /// root is opened as it lies, for its counts, its activity and its pause.
    /// </summary>
    public void ReadLeftOnDisk()
    {
        if (_memory.Read() is { } ending)
            Honour(ending);
        else if (_owner.Read() is { } claim
            && Path.Combine(StateRoot, claim.Tenant.ToString("N", CultureInfo.InvariantCulture), "index.db") is var path
            && File.Exists(path))
        {
            _tenant = claim.Tenant;
            _index = LocalIndex.Open(path);
            _work = new PendingWork(_index, null, false);
            _synced.Restore(Moment(_index.GetState("last_synced_at")));
            _pausedUntil = Moment(_index.GetState("paused_until"));
            if (Directory.Exists(claim.Root))
            {
                // The full copy's unchecked folders, counted now: what waits under them is not missing.
                _confined = new ConfinedRoot(claim.Root);
                _copy = new CopyLayer(_confined, _work, new CopySelection(_index));
                var off = _copy.Selection.Unchecked;
                _leftOut = new LeftOutCount(_index, _index.Cursor, string.Join(',', off.Order()), _removals, LeftOut(_index, off.ToHashSet()));
            }
        }
        // This first status is no new sync: the mark stays the one the index holds.
        var kept = _synced.At;
        Refresh();
        _synced.Restore(kept);
    }

    /// <summary>Takes a remembered ending as a start finds it: a server ending stops with session_ended, a user ending shows signed out.</summary>
    private void Honour(SignedOutBy ending)
    {
        Stage = ending == SignedOutBy.Server ? SyncStage.Stopped : SyncStage.SignedOut;
        Trouble = ending == SignedOutBy.Server ? "session_ended" : null;
        _endRemembered = ending == SignedOutBy.Server;
    }

    /// <summary>Reprend de l'index la pause en cours et le dernier moment synchronisé.</summary>
    private void Recall(LocalIndex index)
    {
        state = new StateBag(index);
        _synced.Restore(Moment(index.GetState("last_synced_at")));
        // A resume given while no index was open outranks the pause the index still keeps.
        if (_resumedWithoutIndex)
        {
            _resumedWithoutIndex = false;
            Keep("paused_until", null);
            return;
        }
        // A pause set before the index opened is the latest word, and is kept in it now.
        if (_pausedUntil is { } asked)
        {
            Keep("paused_until", asked);
            return;
        }
        if (Moment(index.GetState("paused_until")) is { } until && until > _now())
        {
            _pausedUntil = until;
            Arm(until);
        }
    }

    /// <summary>
    /// Oublie l'état synchronisé de ce que le disque n'a plus : ces entrées se téléchargent de
    /// nouveau au lieu de se lire comme supprimées ici.
    /// </summary>
    private void ForgetVanished()
    {
        if (_index is not { } index) return;
        var scanner = new DiskScanner(Root, _exclusions);
        var forgotten = 0;
        foreach (var entry in index.KnownToDisk().ToList())
        {
            if (entry.SyncedPath is not { Length: > 0 } path || scanner.Inspect(path) is not null) continue;
            index.ClearSynced(entry.EntryId);
            forgotten++;
        }
        if (forgotten > 0)
            Journal.Note("racine", string.Create(CultureInfo.InvariantCulture, $"{forgotten} entrées absentes du disque oubliées"));
    }

    /// <summary>
    /// Remplit l'index depuis là où il en est : tout le drive la première fois, les changements
    /// depuis son curseur ensuite, un instantané quand le drive a oublié ce curseur.
    /// </summary>
    private async Task FillOrResyncAsync(Session session, LocalIndex index, CancellationToken cancellationToken)
    {
        await BuildIndexAsync(index, session, cancellationToken).ConfigureAwait(false);
        FeedAnswered();
        Stir();
    }

    /// <summary>
    /// Vrai quand une entrée vivante pointe vers un dossier que l'index n'a pas : un second
    /// remplissage depuis un instantané le ramène. Une fois par curseur, pour ne pas boucler.
    /// </summary>
    private Task<bool> SettleStraysAsync(BrareRioClient client, LocalIndex index, ChangeApplier applier, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var strays = index.StrayParents();
        if (strays.Count == 0 || applier.NonDestructive
            || string.Equals(index.GetState(StraysKey), index.Cursor, StringComparison.Ordinal))
        {
            return Task.FromResult(false);
        }
        Journal.Note("flux", string.Create(CultureInfo.InvariantCulture, $"{strays.Count} entrées sans dossier parent"));
        index.SetState(StraysKey, index.Cursor);
        return Task.FromResult(true);
    }

    /// <summary>Relie la racine à la plateforme : les ouvertures de fichiers et ses évènements.</summary>
    private void Connect()
    {
        var index = _index!;
        var work = _work ??= new PendingWork(index);
        var scanner = _scanner ??= new DiskScanner(Root, _exclusions);
        var cloud = new CloudFilesNative();
        var handler = new HydrationHandler(new Downloader(_session!.Client, () => _downloads.BytesPerSecond),
            cloud, WatchHydrations(), suspension: _suspension);
        _placeholders = new PlaceholdersNative(Root);
        _fetches = new FetchDispatcher(handler, cloud);
        _connection = SyncRootConnection.Connect(Root, _fetches,
            new SyncEventRouter(index, work, scanner, Deletions(), () => _worker?.Nudge()));
        _backupRoots = new BackupRoots(_tenant, _fetches, Environment.ProcessPath + ",0");
    }

    /// <summary>
    /// Après un enregistrement neuf, les fichiers déjà dans la racine reviennent à la plateforme :
    /// le premier balayage, que StartWork envoie, les adopte sur place.
    /// </summary>
    private void StartReclaim(CancellationToken cancellationToken)
    {
        if (!_reclaimNeeded || cancellationToken.IsCancellationRequested) return;
        _reclaimNeeded = false;
        Journal.Note("racine", "fichiers présents repris au premier balayage");
    }

    /// <summary>
    /// Bâtit et lance ce qui tourne pour la session : le planificateur, le travailleur, la
    /// surveillance du disque et la boucle qui lit le flux, le compte et le balayage.
    /// </summary>
    private void StartWork()
    {
        var index = _index!;
        var client = _session!.Client;
        var stop = CancellationTokenSource.CreateLinkedTokenSource(_life.Token);
        var work = _work ??= new PendingWork(index);
        lock (_gate) work.Withheld = WithheldHere(_withheld);
        var scanner = _scanner ??= new DiskScanner(Root, _exclusions);
        IPlaceholders? layer = _placeholders ?? (IPlaceholders?)_copy;
        _planner = new SyncPlanner(index, work, scanner,
            layer is null ? null : new DiskWriter(index, scanner, layer, _settings.DeviceName, recorded: Remember),
            Deletions(), _now) { Unchecked = _copy?.Selection };
        _uploader = new Uploader(client, () => _uploads.BytesPerSecond);
        var worker = new SyncWorker(index, work, client, scanner, _uploader, layer,
            () => Paused ? PauseReason.ByHand : SystemConditions.Read().Held(_preferences.Transfers),
            _now, Remember, Transfers)
        {
            Downloads = _confined is { } confined
                ? new CopyDownload(index, confined, new Downloader(client, () => _downloads.BytesPerSecond), Transfers)
                : null,
            SignInEnded = () => _serverEnded,
        };
        worker.Progressed += (_, _) => Guarded(() =>
        {
            Stir();
            MaybeReadAccount();
            Refresh();
        });
        worker.FeedStale += (_, _) => WakeFeed();
        worker.AccountRefused += (_, code) => Guarded(() => OnAccountRefused(code));
        worker.SignInRefused += (_, _) => DriveRefused();
        worker.Faulted += (_, error) => IndexFailed(error);
        _worker = worker;
        _stop = stop;
        if (layer is not null && Directory.Exists(Root))
        {
            var watcher = new DiskWatcher(scanner, _exclusions);
            watcher.Changed += (_, changed) => Guarded(() =>
            {
                if (_planner is not { } planner) return;
                var report = planner.Look(changed.Paths);
                if (report.Queued > 0) _worker?.Nudge();
                // A folder that arrives whole says nothing of what it holds: the sweep looks inside.
                if (changed.Paths.Any(path => index.FindBySyncedPath(path) is null && scanner.Inspect(path) is { IsDirectory: true }))
                    SweepSoon();
                NoticeRefusedNames(report);
                Refresh();
            });
            watcher.Overflowed += (_, _) => SweepSoon();
            watcher.Start();
            _watcher = watcher;
        }
        _draining = Task.Run(() => worker.RunAsync(stop.Token));
        _tending = Task.Run(() => TendAsync(stop.Token));
        SweepSoon();
    }

    /// <summary>
    /// La boucle de la session : lit le flux à l'allure de Paced, relit le compte toutes les
    /// AccountEvery et balaie le disque toutes les SweepEvery. WakeFeed écourte le repos.
    /// </summary>
    private async Task TendAsync(CancellationToken cancellationToken)
    {
        var sweptAt = _now();
        do
        {
            await PullAsync(cancellationToken).ConfigureAwait(false);
            // What the read laid is queued already: the worker hears of it now, not at its next look.
            if (Safely(() => _work?.NextDue()) is { } due && due <= _now()) _worker?.Nudge();
            var readAt = new DateTimeOffset(Interlocked.Read(ref _accountReadAt), TimeSpan.Zero);
            if (_now() - readAt >= AccountEvery)
            {
                await ReadAccountAsync(cancellationToken).ConfigureAwait(false);
            }
            if (_now() - sweptAt >= SweepEvery)
            {
                sweptAt = _now();
                SweepSoon();
            }
        }
        while (await RestAsync(Paced(), cancellationToken).ConfigureAwait(false));
    }

    /// <summary>Lance les sauvegardes de dossiers du compte, sur le même index.</summary>
    private void StartBackups()
    {
        if (_index is not { } index || _session is not { } session) return;
        var backups = new BackupService(new BackupContext
        {
            Index = index,
            DeviceName = _settings.DeviceName,
            Exclusions = _preferences.Exclusions,
            StateFolder = StateFolder(_tenant),
            SyncRoot = Root,
            AvailableBytes = AvailableBytes,
            Client = session.Client,
            Uploader = _uploader ?? new Uploader(session.Client, () => _uploads.BytesPerSecond),
        });
        backups.Changed += OnBackupsChanged;
        _backups = backups;
        _ = backups.StartAsync(StopToken());
    }

    private void OnBackupsChanged(object? sender, EventArgs e) => Refresh();

    /// <summary>
    /// Ce que le portillon des suppressions rend : revenu sur le disque, le planificateur le
    /// regarde de nouveau.
    /// </summary>
    private void ReconsiderReturned(IReadOnlyList<Guid> ids) => Guarded(() => Replanned(ids));

    /// <summary>
    /// Le drive refuse la session alors que la connexion n'a pas pris fin. Passé DriveRefusalLimit
    /// de refus sans une réponse, la session s'arrête en drive_refused.
    /// </summary>
    private void DriveRefused()
    {
        var now = _now().UtcTicks;
        var since = Interlocked.CompareExchange(ref _refusedSince, now, 0);
        if (since == 0 || TimeSpan.FromTicks(now - since) < DriveRefusalLimit) return;
        Journal.Note("connexion", "le drive refuse la session");
        _ = Task.Run(() => StandDown("drive_refused"));
    }

    /// <summary>La connexion a pris fin côté serveur : l'arrêt, et l'oubli de rien.</summary>
    private void OnSignInEnded(object? sender, EventArgs e)
    {
        if (_signingOut) return;
        _serverEnded = true;
        _memory.Remember(SignedOutBy.Server);
        Journal.Note("connexion", "terminée par le serveur");
        // A start still underway sees _serverEnded itself and stops there.
        if (Stage == SyncStage.Running) _ = Task.Run(() => StandDown("session_ended"));
    }

    /// <summary>Arrête le travail et ferme la session, en laissant la raison à l'affichage.</summary>
    private void StandDown(string trouble)
    {
        Trouble = trouble;
        CancelRetry();
        StopWork();
        StopHoldTimer();
        CloseSession(false);
        Stage = SyncStage.Stopped;
        Refresh();
    }

    /// <summary>Un démarrage en échec rend ce qu'il a pris pour lui seul : l'enregistrement de la racine qu'il a fait.</summary>
    private void Retreat()
    {
        if (!_registeredHere) return;
        _registeredHere = false;
        try
        {
            UnregisterRoot(_tenant);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or COMException or PlatformNotSupportedException)
        {
            Journal.Note("racine", e.GetType().Name);
        }
    }

    /// <summary>Un nouveau démarrage sans personne, de plus en plus espacé : 30 s, 1 min, 2 min… jusqu'à 15 min.</summary>
    private void RetryLater()
    {
        if (_disposed || _signingOut) return;
        var epoch = Volatile.Read(ref _retryEpoch);
        var attempt = Interlocked.Increment(ref _retries);
        var wait = _settings.RetryAfter?.Invoke(attempt)
            ?? TimeSpan.FromSeconds(Math.Min(RetryCeiling.TotalSeconds, 30 * Math.Pow(2, Math.Min(attempt - 1, 10))));
        Journal.Note("démarrage", string.Create(CultureInfo.InvariantCulture, $"nouvel essai dans {wait.TotalSeconds:0} s"));
        var timer = new Timer(_ => Guarded(() => _ = Start(epoch, false, _life.Token)), null, wait, Timeout.InfiniteTimeSpan);
        Interlocked.Exchange(ref _retryTimer, timer)?.Dispose();
    }

    /// <summary>Le nouvel essai prévu n'aura pas lieu : l'époque avance, et celui qui partirait quand même ne fait rien.</summary>
    private void CancelRetry()
    {
        Interlocked.Increment(ref _retryEpoch);
        Interlocked.Exchange(ref _retryTimer, null)?.Dispose();
    }

    /// <summary>
    /// Déconnecte : arrête ce qui tourne, oublie les jetons et se souvient que c'est l'utilisateur.
    /// Avec <paramref name="erase"/>, retire aussi de la racine ce que l'application y a mis, et
    /// l'index et la revendication avec, pour que le compte suivant parte de rien.
    /// </summary>
    private async Task SignOutCoreAsync(bool erase)
    {
        lock (_gate) _signingOut = true;
        CancelRetry();
        CancelRun();
        if (_starting is { IsCompleted: false } starting)
        {
            await Task.WhenAny(starting, Task.Delay(TimeSpan.FromSeconds(5))).ConfigureAwait(false);
        }
        StopWork();
        StopHoldTimer();
        var tenant = _tenant;
        var index = _index;
        if (erase && index is not null)
        {
            var report = new LocalErase(Root, index, new PendingWork(index, null, false)).Run();
            if (_registeredHere) Retreat();
            Journal.Note("déconnexion", string.Create(CultureInfo.InvariantCulture, $"effacés {report.Removed}, gardés {report.Kept}"));
        }
        try
        {
            if (_settings.Sessions is { } source) await source.ForgetAsync(CancellationToken.None).ConfigureAwait(false);
            else await new ProtectedTokenFile(TokenPath).ClearAsync().ConfigureAwait(false);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or InvalidOperationException)
        {
            Journal.Note("déconnexion", e.GetType().Name);
        }
        _memory.Remember(SignedOutBy.User);
        CloseSession(false);
        state = null;
        if (erase && tenant != Guid.Empty)
        {
            try
            {
                Directory.Delete(Path.Combine(StateRoot, tenant.ToString("N", CultureInfo.InvariantCulture)), true);
                File.Delete(Path.Combine(StateRoot, "root.json"));
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                Journal.Note("déconnexion", e.GetType().Name);
            }
        }
        _account = null;
        _profile = null;
        _avatar = null;
        _tenant = Guid.Empty;
        Trouble = null;
        _refusal = null;
        _awaitingBrowser = false;
        _synced.Forget();
        Stage = SyncStage.SignedOut;
        Journal.Note("déconnexion", erase ? "avec effacement" : "faite");
        Refresh();
    }
}
