using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Microsoft.Data.Sqlite;
using BrareRio.Core;
using BrareRio.Core.Api;
using BrareRio.Core.Auth;
using BrareRio.Core.Index;
using BrareRio.Linux.Engine.Backups;
using BrareRio.Linux.Engine.CloudFiles;
using BrareRio.Linux.Engine.Explorer;
using BrareRio.Linux.Engine.FullCopy;
using BrareRio.Linux.Engine.Placeholders;
using BrareRio.Linux.Engine.Uploads;

namespace BrareRio.Linux.Engine;

public sealed partial class SyncService : IDisposable
{
    /// <summary>
    /// Recrée l'index s'il n'est plus utilisable.
    /// </summary>
    internal void IndexFailed(Exception e)
    {
        // Only an index error judged unusable starts a rebuild. The exchange on _rebuilding lets a
        // single rebuild run at once until the finally clears it.
        if (!IndexRecovery.Unusable(e) || _disposed
            || Interlocked.Exchange(ref _rebuilding, 1) != 0)
        {
            return;
        }

        Interlocked.Exchange(ref _damage, e);
        _ = Task.Run(async () =>
        {
            try
            {
                int retried;
                using (_gate.EnterScope())
                {
                    // Rebuild only from a running engine. While signing out, disposed or in
                    // another stage, the error is dropped.
                    if (_disposed || _signingOut || Stage != SyncStage.Running)
                    {
                        // Cleared only if it still holds this exception, so a newer damage
                        // recorded meanwhile is kept.
                        Interlocked.CompareExchange(ref _damage, null, e);
                        return;
                    }

                    Stage = SyncStage.Stopped;
                    // The epoch is read under the same lock as the stage change, so Start gets a
                    // pair that belongs together.
                    retried = Volatile.Read(in _retryEpoch);
                }

                Journal.Note("index", "endommagé en marche (" + e.GetType().Name + "), reconstruit");
                await Start(retried, byUser: false, _life.Token).ConfigureAwait(false);
            }
            catch (Exception error) when (error is ObjectDisposedException or InvalidOperationException)
            {
                Journal.Note("index", error.GetType().Name);
            }
            finally
            {
                // Reset in every case, or no later damage could ever start a rebuild.
                Interlocked.Exchange(ref _rebuilding, 0);
            }
        });
    }

    /// <summary>
    /// Le travail que la synchronisation abandonne, prêt pour l'affichage.
    /// </summary>
    public IReadOnlyList<WorkProblem> StuckWork()
        => Safely(() =>
        {
            var index = _index;
            if (index is null)
            {
                return null;
            }

            // With no running worker, a temporary PendingWork reads the same queue. At most 200
            // are listed, and entries without a path are dropped.
            var work = _work ?? new PendingWork(index, null, false);
            return work.Stuck(200).Select(WorkProblem.Of).Where(problem => problem.Path.Length > 0).ToList();
        })
        ?? [];

    /// <summary>
    /// Remet une opération abandonnée dans la file, pour qu'elle soit reprise.
    /// </summary>
    public bool RetryWork(long id)
        => Safely(() =>
        {
            var index = _index;
            // Zero means the id is unknown or not stuck. Then nothing is nudged.
            if (index is null || (_work ?? new PendingWork(index, null, false)).RetryOperation(id) == 0)
            {
                return false;
            }

            // Nudged so the worker takes the operation now rather than at its next due time, then
            // the status is recounted.
            _worker?.Nudge();
            Refresh();
            return true;
        });

    private void Guarded(Action work)
    {
        try
        {
            work();
        }
        catch (OperationCanceledException)
        {
            // L'arrêt, pas une panne : on s'en va, sans crier.
        }
        catch (Exception e)
        {
            Journal.Note("moteur", e.GetType().Name);
            Trouble = Name(e);
        }
    }

    /// <summary>
    /// Lit l'index tel qu'il est à cet instant, ou rend la valeur par défaut s'il n'est plus lisible.
    /// </summary>
    private static T? Safely<T>(Func<T> read)
    {
        // Only these two failures become default (false for bool, null for references); any other
        // exception reaches the caller.
        try
        {
            return read();
        }
        catch (Exception e) when (e is InvalidOperationException or DbException)
        {
            // L'index vient de basculer sur un autre compte, ou quitte la vie : lire un nombre de
            // l'ancien n'a plus de sens, et l'appelant choisit ce qu'il montre pour « aucun ».
            return default;
        }
    }

    public void Refresh()
    {
        var status = Safely(Compute);
        // Null means the index could not be read. The last published status stays as it is.
        if (status is null)
        {
            return;
        }

        // Les sauvegardes se comptent hors du verrou.
        var backups = Safely(() => _backups?.Tally ?? default);
        DateTimeOffset? reached;
        bool changed;
        lock (_gate)
        {
            // Old and new status are swapped under one lock, so each activity transition is seen
            // by exactly one caller.
            reached = _synced.Moved(_status.Activity, status.Activity);
            _status = status;
            var face = FaceOf(status, backups);
            // The event fires only when something shown changes, not on every recount.
            changed = face != _face;
            _face = face;
        }

        if (reached is { } moment)
        {
            Keep("last_synced_at", moment);
        }

        if (!changed)
        {
            return;
        }

        try
        {
            StatusChanged?.Invoke(this, status);
        }
        catch (Exception e) when (e is not OutOfMemoryException)
        {
            // Un abonné qui casse ne casse pas la règle pour les autres.
            Journal.Note("état", e.GetType().Name);
        }
    }

    private SyncStatus Compute()
    {
        // The order of the checks below matters: signed-out reasons win over any stopped-state
        // reason, and those win over the live count.
        var transfers = _preferences.Transfers;
        // Session finie ou drive refusé : on se montre déconnecté.
        if (Trouble is "session_ended" or "drive_refused")
        {
            return SyncStatus.SignedOut;
        }

        if (Stage == SyncStage.Stopped && Trouble == "account_suspended")
        {
            return new SyncStatus
            {
                Activity = SyncActivity.Paused,
                Because = PauseReason.AccountSuspended,
                AccountHold = PauseReason.AccountSuspended
            };
        }

        // Le dossier du drive a disparu : c'est une erreur.
        if (Stage == SyncStage.Stopped && Trouble == "root_missing")
        {
            return new SyncStatus { Activity = SyncActivity.Error };
        }

        if (Stage == SyncStage.Stopped && Troubles.LooksOffline(Trouble))
        {
            return SyncStatus.Of(default(SyncTally), new TransferConditions { Offline = true }, transfers, 0, 0, false, null);
        }

        // La panne, à l'arrêt avec une session et un index en poche.
        if (Stage == SyncStage.Stopped && Trouble is not null && _session is not null && _index is not null)
        {
            return new SyncStatus { Activity = SyncActivity.Error };
        }

        var session = _session;
        var index = _index;
        // An index read from disk with no session is described as it lies.
        if (index is null)
        {
            // Pendant la connexion, on montre du travail en attente plutôt qu'un compte absent.
            return Stage == SyncStage.Connecting
                ? SyncStatus.Of(
                    new SyncTally { Pending = 1 }, SystemConditions.Read(), transfers, 0, 0, false,
                    _hold == PauseReason.AccountSuspended ? _hold : null)
                : SyncStatus.SignedOut;
        }

        // Side effect: the latest activity is cached for LatestActivity readers.
        Interlocked.Exchange(ref _latestActivity, index.LatestActivity());

        var account = _account ?? session?.Account;
        return SyncStatus.Of(
            WithoutUnchecked(index, index.Tally()), SystemConditions.Read(), transfers,
            account?.Usage.UsedBytes ?? 0, account?.Tenant.QuotaBytes ?? 0, Paused, _hold);
    }

    private Face FaceOf(SyncStatus status, BackupTally backups) => new(
        status, Stage, AwaitingBrowser, Trouble, Paused, PausedUntil, Locale,
        LastSyncedAt, LatestActivity,
        AccountEmail, AccountName, _account?.Tenant.Plan?.Id, AccountUrl,
        backups, HeldDeletions, HeldBytes, AvatarKey, Refusal, LongPathCount, LongPathsKey,
        ProblemsKey, GraceDownloadUntil, GraceDeleteAt, DownloadsSuspended);

    private string StateRoot => _settings.StateFolder ?? Installation.Current.DataFolder;

    private string StateFolder(Guid tenant)
    {
        // "N" gives 32 hex digits without hyphens. CreateDirectory does nothing if the folder
        // exists.
        var folder = Path.Combine(StateRoot, tenant.ToString("N", CultureInfo.InvariantCulture));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>
    /// Le motif d'arrêt, qui se lit dans l'interface : pas le message d'une exception, un mot.
    /// </summary>
    public static string Name(Exception e) => e switch
    {
        SignedOutException => "sign_in_failed",
        SignInAbandonedException => "sign_in_abandoned",
        DriveFolderMissingException => "root_missing",
        SyncRootTakenException => "other_installation",
        OtherFamilyException => "other_family",
        AccountStateException state when state.State == "account_restricted" => "account_suspended",
        AccountStateException => "failed",
        HttpRequestException => "unreachable",
        TaskCanceledException or TimeoutException => "timeout",
        UnauthorizedAccessException => "access_denied",
        _ => "failed"
    };

    /// <summary>
    /// Le texte gardé pour l'affichage, ou rien si ce n'est pas du texte.
    /// </summary>
    private static string? Filled(string? value) => string.IsNullOrWhiteSpace(value) ? null : value;

    /// <summary>
    /// Garde un moment dans l'état, en millisecondes Unix.
    /// </summary>
    private void Keep(string key, DateTimeOffset? value) => Safely(()
        => state is not null && state.Set(key, value?.ToUnixTimeMilliseconds().ToString()));

    /// <summary>
    /// Invariant parse. A null or unparsable value gives null.
    /// </summary>
    private static DateTimeOffset? Moment(string? kept)
        => long.TryParse(kept, System.Globalization.NumberStyles.Integer,
            System.Globalization.CultureInfo.InvariantCulture, out var value)
            ? DateTimeOffset.FromUnixTimeMilliseconds(value)
            : null;

    private void StopWork()
    {
        using (_stopping.EnterScope())
        {
            // The watcher goes first so no new file events feed work that is being stopped.
            _watcher?.Dispose();
            _watcher = null;
            CloseDeletions();
            ForgetSweepFindings();
            var backups = Interlocked.Exchange(ref _backups, null);
            if (backups is not null)
            {
                // Unsubscribed before disposal, so no Changed arrives while it is torn down.
                backups.Changed -= OnBackupsChanged;
                Safely(() =>
                {
                    backups.Dispose();
                    return true;
                });
            }

            var roots = Interlocked.Exchange(ref _backupRoots, null);
            if (roots is not null)
            {
                Safely(() =>
                {
                    roots.Dispose();
                    return true;
                });
            }

            var stop = _stop;
            if (stop is not null)
            {
                // Cancel, then wait at most 5 seconds for both loops. The source is disposed only
                // after the wait, so the loops never see a disposed token while stopping.
                stop.Cancel();
                try
                {
                    Task.WaitAll([_draining ?? Task.CompletedTask, _tending ?? Task.CompletedTask], TimeSpan.FromSeconds(5));
                }
                catch (Exception e) when (e is AggregateException or OperationCanceledException)
                {
                    // Les tâches ont eu leur délai : on s'arrête tout de même.
                }

                stop.Dispose();
            }

            _worker?.Dispose();
            _connection?.Dispose();
            _fetches?.Dispose();
            _conditions?.Dispose();
            _stop = null;
            _draining = null;
            _tending = null;
            _worker = null;
            _planner = null;
            _scanner = null;
            _work = null;
            _uploader = null;
            _placeholders = null;
            _connection = null;
            _fetches = null;
            _conditions = null;
            _confined?.Dispose();
            _confined = null;
            _copy = null;
        }
    }

    private void CloseSession(bool unlessSigningOut = false)
    {
        LocalIndex? index;
        Session? session;
        HttpClient? discovery;
        lock (_gate)
        {
            // While signing out, this call leaves the session and index in place.
            if (unlessSigningOut && _signingOut)
            {
                return;
            }

            // References are taken and cleared under the lock but disposed outside it, so a slow
            // disposal never holds _gate.
            index = _index;
            session = _session;
            discovery = _discovery;
            _index = null;
            _session = null;
            _discovery = null;
        }

        index?.Dispose();
        session?.Dispose();
        discovery?.Dispose();
        // Avec la session tombée, le moteur revient à zéro : les fichiers restés peuvent être
        // une autre copie que la suivante, il faut les redemander.
        _hydrated.Clear();
        _hydrationFailures.Clear();
        // Et les fichiers qu'on compte sont rendus avant de partir.
        Interlocked.Exchange(ref _hydrationWatch, null)?.Flush();
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        _disposed = true;
        // Cancelled first so background tasks see the end before their resources are disposed.
        _life.Cancel();
        Interlocked.Exchange(ref _pauseTimer, null)?.Dispose();
        StopHoldTimer();
        CancelRetry();
        StopWork();
        // En dernier : StopWork vient de dire adieu à tout ce qui s'en servait.
        CloseSession();
        Stage = SyncStage.Stopped;
        _run?.Dispose();
        _life.Dispose();
        _feedWake.Dispose();
    }

    /// <summary>
    /// Un nouveau suivi des téléchargements, qui remplace le précédent.
    /// </summary>
    internal IHydrationWatch WatchHydrations()
    {
        var watch = new Hydrations(this);
        // The watch being replaced is flushed so its counts are not lost.
        Interlocked.Exchange(ref _hydrationWatch, watch)?.Flush();
        return watch;
    }

    /// <summary>
    /// À qui appartient le compte, ou rien tant qu'il n'est pas reconnu.
    /// </summary>
    public Guid? AccountId
    {
        get
        {
            // Read from disk, the account is the one whose index it is.
            var id = _account?.User.Id ?? (Guid?)_tenant;
            // An empty Guid counts as not yet known.
            return id is null || id.Value == Guid.Empty ? null : id.Value;
        }
    }

    /// <summary>
    /// Le poids de l'index sur le disque, ou rien s'il n'a pas encore de nom.
    /// </summary>
    public long? IndexBytes
    {
        get
        {
            if (_tenant == Guid.Empty)
            {
                return null;
            }

            try
            {
                // Same layout as StateFolder, but the folder is not created just to measure it.
                var file = new FileInfo(Path.Combine(StateRoot, _tenant.ToString("N", CultureInfo.InvariantCulture), "index.db"));
                return file.Exists ? file.Length : null;
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Les entrées de l'index dont le parent manque (null à l'arrêt).
    /// </summary>
    public int? StrayParentCount()
    {
        var index = _index;
        return index is null ? null : Safely<int?>(() => index.StrayParents().Count);
    }

    /// <summary>
    /// Ce qu'il reste à faire, la prochaine échéance et les opérations abandonnées.
    /// </summary>
    public (int Pending, DateTimeOffset? Due, IReadOnlyList<Operation> Stuck) WorkSummary()
    {
        var work = _work;
        if (work is null)
        {
            return (0, null, Array.Empty<Operation>());
        }

        try
        {
            return (work.Count(), work.NextDue(), work.Stuck(200));
        }
        catch (Exception e) when (e is InvalidOperationException or SqliteException)
        {
            // L'index s'en est allé pendant la lecture : rien à compter.
            return (0, null, Array.Empty<Operation>());
        }
    }

    /// <summary>
    /// Le dernier balayage local, ou rien s'il n'a pas tourné.
    /// </summary>
    public SweepFacts? LastSweep { get; private set; }

    /// <summary>
    /// Le dernier passage du flux, ou rien s'il n'a pas tourné.
    /// </summary>
    public FeedFacts? LastFeed { get; private set; }

    private void TraceSweep(PlanReport report, long started)
    {
        // started must be a Stopwatch.GetTimestamp value, not a time of day.
        var facts = new SweepFacts(
            _now(), (long)Stopwatch.GetElapsedTime(started).TotalMilliseconds,
            report.Examined, report.Queued, report.Held?.Count ?? 0,
            report.RefusedNameCount, report.LongPathCount);
        LastSweep = facts;
        DebugTrace.Note("balayage", string.Create(CultureInfo.InvariantCulture,
            $"{facts.Milliseconds} ms examinés {facts.Examined} en file {facts.Queued} retenus {facts.Held} refusés {facts.Refused} longs {facts.LongPaths}"));
    }

    private void TraceFeed(long started, int pages, int changes, Exception? failure)
    {
        var facts = new FeedFacts(
            _now(), (long)Stopwatch.GetElapsedTime(started).TotalMilliseconds,
            pages, changes, failure?.GetType().Name);
        LastFeed = facts;
        DebugTrace.Note("flux", string.Create(CultureInfo.InvariantCulture,
            $"{facts.Milliseconds} ms pages {pages} changements {changes}{(failure is null ? string.Empty : " échec " + facts.Error)}"));
    }

    /// <summary>
    /// Répond à une demande du menu du gestionnaire de fichiers, et la note au journal.
    /// </summary>
    public async Task<ExplorerAnswer> AnswerExplorerAsync(ExplorerRequest request, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        var cloud = new ExplorerVerbs(new ExplorerContext
        {
            Root = Root,
            Drive = Drive,
            Locale = Locale,
            Ready = AccountReadyAsync,
            // On lit l'index tel qu'il est : le menu ne démarre pas la connexion.
            Find = relative => Safely(() => _index?.FindBySyncedPath(relative)),
            CreateLink = CreateLinkAsync,
            // Unreachable once the status says offline, or once the feed's last read could not reach the drive.
            Online = () => new ExplorerOnline(Status.Activity != SyncActivity.Offline && _feedNoted != nameof(HttpRequestException)),
        });
        var answer = await cloud.AnswerAsync(request, cancellationToken).ConfigureAwait(false);
        Journal.Note("explorateur", request.Word + " " + answer.Outcome);
        return answer;
    }

    /// <summary>
    /// Attend que le compte soit prêt, et dit pourquoi s'il ne l'est pas.
    /// </summary>
    private async Task<ExplorerReadiness> AccountReadyAsync(CancellationToken cancellationToken)
    {
        var waited = Stopwatch.StartNew();
        while (true)
        {
            if (_session is not null && _index is not null)
            {
                return ExplorerReadiness.Ready;
            }

            if (Trouble == "account_suspended" || _hold == PauseReason.AccountSuspended)
            {
                return ExplorerReadiness.Suspended;
            }

            // Hors connexion et hors marche, personne ne viendra : on n'attend que deux secondes.
            var stage = Stage;
            var turning = stage is SyncStage.Connecting or SyncStage.Running;
            // Outside connecting or running no one will bring the account up, so waiting stops
            // after 2 seconds. Otherwise it waits up to ExplorerPatience.
            if ((!turning && waited.Elapsed > TimeSpan.FromSeconds(2)) || waited.Elapsed > ExplorerPatience)
            {
                return Stage == SyncStage.Stopped && Troubles.LooksOffline(Trouble)
                    ? ExplorerReadiness.Offline
                    : ExplorerReadiness.TimedOut;
            }

            // Polled every 250 ms. Cancellation throws from the delay.
            await Task.Delay(TimeSpan.FromMilliseconds(250), cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Demande au drive le lien d'un fichier, dans un délai borné.
    /// </summary>
    private async Task<ShareLink> CreateLinkAsync(Guid entryId, CancellationToken cancellationToken)
    {
        var client = _session?.Client
            ?? throw new SignedOutException("signed out while the link was asked for");
        // Ends at the caller's cancellation or after LinkPatience, whichever comes first.
        using var patience = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        patience.CancelAfter(LinkPatience);
        return await client.CreateShareLinkAsync(entryId, patience.Token).ConfigureAwait(false);
    }

    private void StartBadges()
    {
        if (_placeholders is null || _stop is not { } stop || _index is not { } index)
        {
            return;
        }

        // The index is captured here, so the badges keep this instance even if _index is replaced
        // later.
        var badges = new ItemBadges(Root, new ItemStatesNative(),
            () => Safely(() => index.GetState("explorer_badges")),
            kept => Safely(() =>
            {
                index.SetState("explorer_badges", kept);
                return true;
            }),
            line => Journal.Note("explorateur", line),
            null);
        _ = Task.Run(() => KeepBadgesAsync(badges, index, stop.Token));
    }

    /// <summary>
    /// Le travail des badges, un seul à la fois.
    /// </summary>
    private Task KeepBadgesAsync(ItemBadges badges, LocalIndex index, CancellationToken cancellationToken)
        => badges.KeepAsync(
            () =>
            {
                // Les noms à ne pas badger (null à l'arrêt).
                var staging = new RefusedNamesSeen(_refusedNames);
                return (Safely(() => index.Entries().ToList()), Safely(() => index.Hidden().ToList()),
                    (HashSet<string>)([
                        .. staging.Names(),
                        .. Refusals.Residues,
                        .. (Volatile.Read(ref _credited)?.Names() ?? []),
                        ..(_copy?.Selection.Names ?? [])
                    ]), staging.UnderlyingSpellings(), _life.Token);
            },
            cancellationToken);

    /// <summary>
    /// Les dossiers rayés de la copie locale.
    /// </summary>
    public IReadOnlyCollection<Guid> UncheckedFolders => _copy?.Selection.Unchecked ?? [];

    /// <summary>
    /// Ce qui est en ligne sans être sur le disque à cause des cases rayées. Null tant que ce
    /// n'est pas compté pour la sélection en cours.
    /// </summary>
    public int? LeftOutMissing
    {
        get
        {
            var copy = _copy;
            var left = Volatile.Read(ref _leftOut);
            // The selection key is the unchecked ids sorted and comma-joined, so {b, a} and {a, b}
            // both give "a,b". A count made for another selection is never shown.
            return copy is not null && left is not null && left.Selection
                == string.Join(',', copy.Selection.Unchecked.Order())
                ? left.Count
                : null;
        }
    }

    /// <summary>
    /// Retire du chiffre ce que les cases rayées laissent de côté, d'après le dernier compte.
    /// </summary>
    private SyncTally WithoutUnchecked(LocalIndex index, SyncTally tally)
    {
        if (tally.Missing == 0 || _copy is not { } copy || copy.Selection.Unchecked is not { Count: > 0 } off)
        {
            return tally;
        }

        // La même clé que pour l'affichage, dans l'ordre.
        var selection = string.Join(',', off.Order());
        var cursor = index.Cursor;
        var removals = Volatile.Read(ref _removals);
        var kept = Volatile.Read(ref _leftOut);
        // The cached count is reused only for the same index instance, cursor, selection and
        // removal count. Any change to these makes it stale.
        if (kept is not null && ReferenceEquals(kept.Index, index) && kept.Cursor == cursor
            && kept.Selection == selection && kept.Removals == removals)
        {
            // Clamped at zero. With 3 missing and a cached 5 left out, the result is 0, not -2.
            return tally with { Missing = Math.Max(0, tally.Missing - kept.Count) };
        }

        var excluded = new HashSet<Guid>(off);
        // Until the background count lands, the tally is returned whole and the next refresh
        // applies the count.
        CountLeftOutSoon(index, excluded, cursor, selection, removals);
        return tally;
    }

    /// <summary>
    /// Compte en tâche de fond ce que les cases laissent de côté. Un seul compte à la fois.
    /// </summary>
    private void CountLeftOutSoon(LocalIndex index, HashSet<Guid> off, string cursor, string selection, int removals)
    {
        // Only one count runs at a time. A call that finds one running is dropped, and a later
        // refresh asks again.
        if (Interlocked.Exchange(ref _leftOutCounting, 1) != 0)
        {
            return;
        }

        _ = Task.Run(() =>
        {
            int? counted;
            try
            {
                counted = Safely<int?>(() => LeftOut(index, off));
            }
            finally
            {
                // The flag is cleared before Refresh, so the refresh it triggers can start a new
                // count if the keys moved meanwhile.
                Volatile.Write(ref _leftOutCounting, 0);
            }

            // A null count means the index became unreadable. Nothing is stored, and the old cache
            // stays.
            if (counted is { } count)
            {
                Volatile.Write(ref _leftOut, new LeftOutCount(index, cursor, selection, removals, count));
                Refresh();
            }
        });
    }

    /// <summary>
    /// Ce qui est en ligne, pas encore sur le disque, sous une case rayée.
    /// </summary>
    internal static int LeftOut(LocalIndex index, IReadOnlySet<Guid> off)
    {
        ArgumentNullException.ThrowIfNull(index);
        ArgumentNullException.ThrowIfNull(off);
        // Les décisions gardées d'un dossier à l'autre, pour ne pas remonter deux fois le même chemin.
        var decided = new Dictionary<Guid, bool>();
        var count = 0;
        foreach (var dossier in index.AwaitingLay())
        {
            var under = Under(index, dossier, off, decided);
            foreach (var enfant in index.Children(dossier.EntryId))
            {
                // A child counts when it is online, not yet on disk, and either its folder is
                // under an unchecked box or it is itself the unchecked folder.
                if (!enfant.KnownToDisk && enfant.RemoteAlive && (under || off.Contains(enfant.EntryId)))
                {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Dit si un dossier est sous une case rayée, en remontant ses parents.
    /// </summary>
    private static bool Under(LocalIndex index, IndexedEntry? folder, IReadOnlySet<Guid> off, Dictionary<Guid, bool> decided)
    {
        var walked = new List<Guid>();
        var under = false;
        var cursor = folder;
        // The walk stops after 512 steps or at a missing parent, and then counts as not under.
        // This bounds a parent chain that loops or runs very deep.
        for (var crans = 0; crans < 512 && cursor is not null; crans++)
        {
            if (decided.TryGetValue(cursor.EntryId, out var known))
            {
                under = known;
                break;
            }

            walked.Add(cursor.EntryId);
            if (cursor.Kind == EntryKind.File)
            {
                break;
            }

            if (off.Contains(cursor.EntryId))
            {
                under = true;
                break;
            }

            cursor = cursor.ParentId is Guid parent ? index.Find(parent) : null;
        }

        // Tout le chemin monté reprend cette décision.
        foreach (var id in walked)
        {
            // Every folder climbed takes the same answer. For A/B/C with B unchecked, C and B are
            // both stored as true, so a later child of C stops at C at once.
            decided[id] = under;
        }

        return under;
    }
}
