using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.Net.Http;
using System.Text.Json;
using BrareRio.Core.Api;
using BrareRio.Core.Auth;
using BrareRio.Core.Engine;
using BrareRio.Core.Index;
using BrareRio.Linux.Engine.CloudFiles;
using BrareRio.Linux.Engine.FullCopy;
using ActivityKind = BrareRio.Core.Index.ActivityKind;

namespace BrareRio.Linux.Engine;

public sealed partial class SyncService : IDisposable
{
    private async Task PullAsync(CancellationToken cancellationToken)
    {
        // Only one pull runs at a time. A second call returns at once instead of waiting, and the
        // finally below is the only place the flag is released.
        if (_session is null || _index is null
            || Interlocked.CompareExchange(ref _pulling, 1, 0) != 0)
        {
            return;
        }

        try
        {
            var applier = new ChangeApplier(_index);
            var arrived = 0;
            var resynced = false;
            var touched = new List<Guid>();

            // Trash seen during this read: once the whole read has gone through, it is offered to
            // the backups, who need the index as it now stands.
            var trashed = new List<Guid>();
            // These are captured so the resync and snapshot reads work on the same session and
            // index for the whole read.
            Session session = _session;
            LocalIndex index = _index;

            try
            {
                try
                {
                    arrived = await ReadFeedAsync(applier, touched, trashed, cancellationToken)
                        .ConfigureAwait(false);

                    // A page answered, so the signals are back.
                    Interlocked.Exchange(ref _refusedSince, 0);
                }
                catch (ResyncRequiredException)
                {
                    // The position predates what the cloud still has, so a full listing replaces it.
                    await ResyncAsync(session, index, applier, trashed, cancellationToken).ConfigureAwait(false);
                    // Forcing a nonzero count makes the tree get laid and the status refresh even
                    // though no page was counted.
                    arrived = 1;
                    resynced = true;
                }
            }
            catch (CatalogRestoredException)
            {
                // This is caught outside the inner try, so a restore reported during the resync is
                // handled here too.
                await AfterRestoreAsync(applier, () => ReadSnapshotAsync(session, index, applier, trashed, cancellationToken))
                    .ConfigureAwait(false);
                arrived = 1;
                resynced = true;
            }

            // A read that adds nothing and closes nothing may still be the one that settles, so it
            // must still loosen.
            if (Settled(applier))
            {
                // Math.Max keeps a real count while making sure the laying below runs.
                arrived = Math.Max(arrived, 1);
                resynced = true;
                if (_placeholders is { } loosening)
                {
                    Guarded(() => Loosen(index, loosening));
                }
                else
                {
                    ChangeApplier.TakeLoose(index);
                }

                Guarded(() => _backups?.Nudge());
            }

            IPlaceholders? laying = _placeholders ?? (IPlaceholders?)_copy;

            // Lay before planning, so a brand-new cloud file is planned as a download of its place
            // rather than as an upload.
            if (arrived > 0 && laying is not null)
            {
                var tree = new TreeWriter(_index, laying);
                // An ordinary read lays only what is missing. After a resync, a restore or a
                // settle, the whole tree is laid again.
                if (!resynced)
                {
                    tree.LayMissing(cancellationToken);
                }
                else
                {
                    tree.Lay(cancellationToken);
                }
            }

            if (resynced)
            {
                SweepSoon();
            }

            // Offered once the read is settled, so nothing not yet applied is counted twice.
            if (trashed.Count > 0)
            {
                Guarded(() => _backups?.ServerTrashed(trashed));
            }

            // With no planner, PutOff > 0 is false, so only touched entries or put-off work leads
            // to a reconsider.
            if (touched.Count > 0 || _planner?.PutOff > 0)
            {
                var planner = _planner;
                if (planner is not null)
                {
                    Guarded(() =>
                    {
                        if (planner.Reconsider(touched).Queued > 0)
                        {
                            _worker?.Nudge();
                        }
                    });
                }
            }

            // This is reached only when the read did not throw, including a read that brought
            // nothing.
            FeedAnswered();
            if (arrived > 0)
            {
                Stir();
                Refresh();
            }
            else if (_synced.Confirmed(_status.Activity) is { } answered)
            {
                Keep("last_synced_at", answered);
                Refresh();
            }
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !cancellationToken.IsCancellationRequested)
        {
            FeedFailed(ex);
            if (ex is AccountStateException)
            {
                // Ask where the account stands rather than holding on to what was read before.
                _ = ReadAccountAsync(cancellationToken);
            }
            else if (ex is SignedOutException)
            {
                DriveRefused();
            }
        }
        finally
        {
            Interlocked.Exchange(ref _pulling, 0);
        }
    }

    private async Task<int> ReadFeedAsync(
        ChangeApplier applier,
        List<Guid> touched,
        List<Guid> trashed,
        CancellationToken cancellationToken)
    {
        var arrived = 0;
        var started = Stopwatch.GetTimestamp();
        var pages = 0;

        // Captured once, so the traces name the session whose client did the reads.
        Session session = _session!;

        try
        {
            // The cursor is read once, at the start. Pages come 500 changes at a time and are
            // applied in order.
            await foreach (ChangePage page in session.Client.ReadChangesAsync(_index!.Cursor, 500, cancellationToken)
                .ConfigureAwait(false))
            {
                // A page read before a restore describes a cloud that restore has already replaced.
                await session.HearRestoreAsync(applier, cancellationToken).ConfigureAwait(false);
                ApplyResult result = applier.Apply(page);
                // Upserts and removals both count as arrivals. Touched and trashed ids build up
                // across every page.
                arrived += result.Upserted + result.Gone;
                touched.AddRange(result.Touched);
                trashed.AddRange(result.Trashed);
                pages++;
            }
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !cancellationToken.IsCancellationRequested)
        {
            // The failure is traced and rethrown, so the caller still sees a resync or restore
            // request.
            TraceFeed(started, pages, arrived, ex);
            throw;
        }

        TraceFeed(started, pages, arrived, null);
        return arrived;
    }

    private void Pull() => _ = PullAsync(StopToken());

    /// <summary>
    /// The token of the service's stand-down, or an already cancelled one once the service is gone.
    /// </summary>
    private CancellationToken StopToken()
    {
        try
        {
            // With no stop source the token comes back cancelled, so callers start nothing.
            return _stop?.Token ?? new CancellationToken(true);
        }
        catch (ObjectDisposedException)
        {
            // Asked from another thread as the service stood down: refusing is harmless.
            return new CancellationToken(true);
        }
    }

    /// <summary>
    /// How many deletions the service is sitting on without performing.
    /// </summary>
    public int HeldDeletions => _held.Count;

    /// <summary>
    /// How much the held deletions represent, by their size before they left.
    /// </summary>
    public long HeldBytes => _heldBytes;

    /// <summary>
    /// Releases what the service is sitting on: a sweep run straight away carries the withheld
    /// deletions through.
    /// </summary>
    public void ConfirmDeletions()
    {
        // This snapshot is what gets confirmed: exactly the list held now, not what a later sweep
        // may hold.
        IReadOnlyList<Guid> held = _held;
        if (held.Count == 0)
        {
            return;
        }

        // This replaces any earlier confirmation that no sweep has consumed yet.
        Interlocked.Exchange(ref _confirmedDeletions, held);

        CancellationToken token = StopToken();
        // Task.Run gets no token, so the task always starts. Sweep checks the stop token itself.
        _ = Task.Run(() => Guarded(() => Sweep(token)), CancellationToken.None);
    }

    /// <summary>
    /// Gives the held deletions back: their entries lose their synced state, the tree is laid
    /// again and a sweep follows.
    /// </summary>
    public void RestoreDeletions()
    {
        IReadOnlyList<Guid> held = _held;
        if (held.Count == 0)
        {
            return;
        }

        LocalIndex? index = _index;
        if (index is null)
        {
            return;
        }

        foreach (Guid entryId in held)
        {
            // This runs before the lay below starts on another thread, so the lay sees the cleared
            // state.
            index.ClearSynced(entryId);
        }

        // Clearing at once makes HeldDeletions and HeldBytes read zero until the next sweep
        // reports again.
        _held = Array.Empty<Guid>();
        Interlocked.Exchange(ref _heldBytes, 0L);

        CancellationToken token = StopToken();
        _ = Task.Run(() => Guarded(() =>
        {
            // Placeholders are preferred over a full copy, as in PullAsync. With neither, only the
            // sweep runs.
            if (_placeholders is { } placeholders)
            {
                new TreeWriter(index, placeholders).Lay(token);
            }
            else if (_copy is { } copy)
            {
                new TreeWriter(index, copy).Lay(token);
            }

            Sweep(token);
        }), CancellationToken.None);

        Refresh();
    }

    /// <summary>
    /// Runs the local sweep. Asks that arrive while one runs make it run again rather than
    /// running alongside it.
    /// </summary>
    private void Sweep(CancellationToken cancellationToken)
    {
        // The latest caller's token wins. A loop that is already running picks it up at its next
        // pass.
        using (_sweepGate.EnterScope())
        {
            _sweepToken = cancellationToken;
        }

        // This counter lets only the first asker run the loop. Later askers just raise it and
        // leave, and the running loop sees the raised count when it checks its condition.
        if (Interlocked.Increment(ref _sweepAsks) != 1)
        {
            // The running sweep reads the ask count before it lets go and runs again if it was
            // not the last, so this request is not missed.
            return;
        }

        try
        {
            // The loop ends only when the count is still exactly 1, and it resets the count to 0
            // as it leaves. Any ask made during a pass leaves the count above 1, so another pass
            // runs.
            do
            {
                // This resets the count at the start of each pass. Asks made from here on push it
                // back above 1.
                Interlocked.Exchange(ref _sweepAsks, 1);
                CancellationToken token;
                using (_sweepGate.EnterScope())
                {
                    token = _sweepToken;
                }

                // In a do-while, continue jumps to the condition. A cancelled pass therefore still
                // checks for asks that came in with a newer token.
                if (token.IsCancellationRequested)
                {
                    continue;
                }

                SyncPlanner? planner = _planner;
                if (planner is null)
                {
                    // Not constructed yet: the pending confirmation stays queued for a later sweep.
                    continue;
                }

                try
                {
                    // Only this sweep consumes the confirmed list, so only this sweep's plan receives it.
                    IReadOnlyList<Guid>? confirmed = Interlocked.Exchange(ref _confirmedDeletions, null);

                    long beganSweep = Stopwatch.GetTimestamp();

                    PlanReport report = planner.Sweep(confirmed, token);

                    TraceSweep(report, beganSweep);

                    if (report.Queued > 0)
                    {
                        _worker?.Nudge();
                    }

                    // This compares against the previous held list before it is replaced, so the
                    // note appears only when the count moves.
                    if (report.Held.Count != _held.Count)
                    {
                        Journal.Note(
                            "suppression",
                            string.Create(CultureInfo.InvariantCulture, $"{report.Held.Count} disparitions retenues"));
                    }

                    _held = report.Held;
                    Interlocked.Exchange(ref _heldBytes, report.HeldBytes);
                    KeepLongPaths(report);
                    TidyUnchecked(token);
                    Refresh();
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                }

                // This refresh runs even when the pass was cancelled.
                Refresh();
            }
            while (Interlocked.CompareExchange(ref _sweepAsks, 0, 1) != 1);
        }
        catch
        {
            // A flag left set would leave the next request thinking one was in flight.
            Interlocked.Exchange(ref _sweepAsks, 0);
            // The flag has already been reset above, and the exception still reaches the caller.
            throw;
        }
    }

    /// <summary>
    /// Reads where the account stands only when something has been uploaded since the last read
    /// and that read is old enough.
    /// </summary>
    private void MaybeReadAccount()
    {
        TimeSpan interval = AccountAfterUpload;

        // Ticks of zero mean year one, so the first check always finds the last read old enough.
        TimeSpan read = _now() - new DateTimeOffset(Interlocked.Read(in _accountReadAt), TimeSpan.Zero);

        if (_uploadedSinceAccount && read >= interval)
        {
            // The flag is cleared before the read starts, so an upload finishing during the read
            // sets it again.
            _uploadedSinceAccount = false;
            _ = ReadAccountAsync(StopToken());
        }
    }

    /// <summary>
    /// Reads the account from the cloud and applies it, then reads the profile. Only one read
    /// runs at a time.
    /// </summary>
    private async Task ReadAccountAsync(CancellationToken cancellationToken)
    {
        Session? session = _session;
        if (session is null || Interlocked.CompareExchange(ref _readingAccount, 1, 0) != 0)
        {
            return;
        }

        try
        {
            DateTimeOffset sentAt = _now();
            // The stamp is taken when the request is sent, and it is set even when the read fails.
            // A failing read therefore still waits a full interval before MaybeReadAccount asks
            // again.
            Interlocked.Exchange(ref _accountReadAt, sentAt.UtcTicks);
            try
            {
                // A failed account read still lets the profile read run.
                _account = await session.Client.GetAccountAsync(cancellationToken).ConfigureAwait(false);
                ApplyAccount(_account, sentAt);
            }
            catch (Exception ex) when (Passing(ex))
            {
            }

            await ReadProfileAsync(session, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            Interlocked.Exchange(ref _readingAccount, 0);
        }

        Refresh();
    }

    /// <summary>
    /// The name that is shown, read at the same time as the account: the greeting is cosmetic
    /// and must not cost the answer that decides whether anything runs. The session source is
    /// asked first; without one, the identity provider is asked.
    /// </summary>
    private async Task ReadProfileAsync(Session session, CancellationToken cancellationToken)
    {
        try
        {
            ProfileInfo info;
            if (_settings.Sessions is { } source)
            {
                info = await source.ProfileAsync(session, cancellationToken).ConfigureAwait(false);
            }
            else if (_discovery is { } http)
            {
                info = await new MiritiaIdClient(http, session.Tokens)
                    .GetProfileAsync(_settings.Issuer, cancellationToken)
                    .ConfigureAwait(false);
            }
            else
            {
                return;
            }

            // A profile read for a session that has since been replaced is dropped.
            if (info is not null && ReferenceEquals(_session, session))
            {
                _profile = info;
                Refresh();
            }
        }
        catch (Exception ex) when (Passing(ex))
        {
            // No name is a detail, not a failure of the account.
        }
    }

    /// <summary>
    /// Both reads run in the background and settle on their own, so the failures they expect
    /// are caught here rather than escaping as an unobserved task exception.
    /// </summary>
    private static bool Passing(Exception e) => e is HttpRequestException or InvalidOperationException
        or JsonException or OperationCanceledException or SignedOutException or AccountStateException;

    /// <summary>
    /// Works out from this reading whether the drive holds transfers and which operations the
    /// account withholds, and wakes what the change frees.
    /// </summary>
    private PauseReason? ApplyAccount(AccountInfo account, DateTimeOffset sentAt)
    {
        _suspension.Saw(account, sentAt);

        PauseReason? hold;
        PauseReason? holdBefore;
        IReadOnlySet<BrareRio.Core.Index.OperationKind> withheld;
        IReadOnlySet<BrareRio.Core.Index.OperationKind> withheldBefore;
        bool roomReturned;
        PendingWork? work;
        bool roomAwaited;

        // The old and new readings are swapped together under the gate, so two readings cannot
        // interleave their before and after.
        using (_gate.EnterScope())
        {
            // What the cloud had said against what it says now, so the queue can be told when
            // room comes back.
            long available = account.Usage.AvailableBytes;
            // The first reading never counts as room returned. For example, 100 bytes then 250
            // counts, but 250 then 250 does not.
            roomReturned = _roomSeen is { } before && available > before;
            _roomSeen = available;

            holdBefore = _hold;
            withheldBefore = _withheld;

            hold = AccountAccess.HoldFor(account);
            withheld = AccountAccess.Withheld(account);
            _hold = hold;
            _withheld = withheld;
        }

        work = _work;
        if (work is not null)
        {
            work.Withheld = WithheldHere(withheld);
        }

        // Regardless of the hold: a cloud freeing space can lift the quota wait too.
        roomAwaited = Safely(() => _work?.Waiting("quota_exceeded", 1).Count > 0);
        _roomWanted = roomAwaited;

        // The timer keeps running while there is a hold, a quota wait or a closed suspension.
        if (!hold.HasValue && !roomAwaited && !_suspension.Closed)
        {
            StopHoldTimer();
        }
        else
        {
            WatchHold();
        }

        // Only the counts are compared, so swapping one withheld kind for another brings nothing
        // forward.
        if (withheld.Count < withheldBefore.Count)
        {
            _ = Safely(() => _work?.BringForward(["quota_exceeded", "account_restricted"]));

            Wake();
        }
        else if (roomReturned && roomAwaited)
        {
            // Room came back: whether there is work waiting on it is the queue's to decide.
            Safely(() => _work?.BringForward(["quota_exceeded"]));
            Wake();
        }

        // The journal notes only a change of hold, not every reading.
        if (hold != holdBefore)
        {
            Journal.Note("compte", hold is { } reason ? TransferConditions.ErrorCode(reason) : "libre");
            Refresh();
        }

        return hold;
    }

    /// <summary>
    /// What the drive answered on a transfer: the account is read again, and a quota refusal
    /// keeps the hold timer watching for room.
    /// </summary>
    private void OnAccountRefused(string code)
    {
        if (code == "quota_exceeded")
        {
            _roomWanted = true;
            WatchHold();
            // Readers of ProblemsKey see the new value and know the list of problems moved.
            Interlocked.Increment(ref _problemsKey);

            Refresh();
        }

        // The account is read again for every refusal code, not only quota.
        _ = ReadAccountAsync(StopToken());
    }

    /// <summary>
    /// Notes when downloads become refused or allowed again, and reads the account when they
    /// become refused.
    /// </summary>
    private void DownloadsMoved()
    {
        if (_disposed)
        {
            return;
        }

        try
        {
            bool restricted = _suspension.Closed;
            // Exchange returns the previous state, so each note is written once per transition.
            bool wasRefused = Interlocked.Exchange(ref _downloadsRefused, restricted ? 1 : 0) == 1;
            if (restricted && !wasRefused)
            {
                Journal.Note("compte", "téléchargements refusés par le drive (grace_download_expired)");

                WatchHold();
                _ = ReadAccountAsync(StopToken());
            }
            else if (!restricted && wasRefused)
            {
                Journal.Note("compte", "téléchargements rétablis");
            }

            Refresh();
        }
        catch (Exception ex) when (ex is not OutOfMemoryException)
        {
            Journal.Note("téléchargements", ex.GetType().Name);
        }
    }

    public int ProblemsKey => Volatile.Read(in _problemsKey);

    private void WatchHold()
    {
        // This early check avoids building a timer. The CompareExchange below settles a race.
        if (Volatile.Read(in _holdTimer) is not null || _disposed)
        {
            return;
        }

        // Reading the account again is what moves the files along, so this is the cadence after
        // which someone who freed space hears about it.
        TimeSpan interval = _settings.AccountHeldEvery ?? AccountWhileHeld;

        // The first tick comes one interval from now, not at once.
        var timer = new Timer(
            _ => Guarded(() => { _ = ReadAccountAsync(StopToken()); }),
            null,
            interval,
            interval);

        if (Interlocked.CompareExchange(ref _holdTimer, timer, null) is not null)
        {
            // Another call won between the check and here.
            timer.Dispose();
        }
    }

    /// <summary>
    /// Stops the reading once the work no longer waits on it.
    /// </summary>
    private void StopHoldTimer()
    {
        Interlocked.Exchange(ref _holdTimer, null)?.Dispose();
    }

    /// <summary>
    /// What the session observed is kept in the index, then offered to listeners.
    /// </summary>
    private void Remember(ActivityRecord line)
    {
        LocalIndex? index = _index;
        if (index is null)
        {
            return;
        }

        long assigned;
        try
        {
            assigned = index.Record(line);
        }
        catch (Exception ex) when (ex is InvalidOperationException or DbException)
        {
            // A line the index cannot record is dropped entirely: no stir, no event, no refresh.
            return;
        }

        // Taking the maximum means a lower id recorded late never moves the latest back.
        InterlockedMax(ref _latestActivity, assigned);
        Stir();

        // A successful upload that created or updated a file is what makes the account worth
        // reading again.
        if (line is { Direction: ActivityDirection.Upload, Succeeded: true, Kind: ActivityKind.Added or ActivityKind.Updated })
        {
            _uploadedSinceAccount = true;
        }

        try
        {
            Recorded?.Invoke(this, line);
        }
        catch (Exception ex) when (ex is not OutOfMemoryException)
        {
            // A consumer's mistake does not unwind the session that produced the line.
        }

        Refresh();
    }

    /// <summary>Raises <paramref name="target"/> to <paramref name="value"/> if it is larger.</summary>
    private static void InterlockedMax(ref long target, long value)
    {
        long seen = Interlocked.Read(in target);
        while (value > seen)
        {
            // If another thread wrote first, the loop retries against the value it saw. For
            // example, with target 5 and value 7: if another thread has just set 9, seen becomes 9
            // and the loop ends without writing.
            long before = Interlocked.CompareExchange(ref target, value, seen);
            if (before == seen)
            {
                return;
            }

            seen = before;
        }
    }

    /// <summary>
    /// Asks for a failed transfer to be tried again now, or for its name to be looked at again
    /// when there is no transfer to retry. Reports whether the entry was ours.
    /// </summary>
    public bool Retry(Guid entryId)
    {
        return Safely(() =>
        {
            LocalIndex? index = _index;
            IndexedEntry? entry = index?.Find(entryId);
            if (index is null || entry is null)
            {
                return false;
            }

            if (entry.SyncState == SyncState.Failed)
            {
                // Without a queue, a temporary one over the same index is asked.
                PendingWork work = _work ?? new PendingWork(index);
                // A nonzero count means a queued transfer was found. Otherwise the name is looked
                // at again.
                if (work.RetryNow(entryId) > 0)
                {
                    index.SetSyncState(entryId, SyncState.Pending);
                }
                else
                {
                    Replan(index, entry);
                }
            }

            _worker?.Nudge();
            Refresh();
            // Any known entry reports true, even one that had not failed.
            return true;
        });
    }

    /// <summary>
    /// Looks at a name again rather than waiting for the sweep's cadence.
    /// </summary>
    private void Replan(LocalIndex index, IndexedEntry entry)
    {
        // The last synced path is preferred over the remote one.
        string? path = entry.SyncedPath ?? entry.RemotePath;
        DiskScanner scanner = _scanner ?? new DiskScanner(Root, _exclusions);

        // An empty path is treated like one that is absent from disk.
        if (path is not null && path.Length > 0 && scanner.Inspect(path) is not null)
        {
            index.SetSyncState(entry.EntryId, SyncState.Synced);
            if (_planner is { } planner)
            {
                Guarded(() => planner.Look([path]));
            }

            return;
        }

        // A directory is left for the sweep.
        if (entry.Kind == EntryKind.Folder)
        {
            // A directory that is not on disk keeps its failed state until the sweep reaches it.
            return;
        }

        // A file not on disk is marked synced and a sweep is sent off straight away.
        index.SetSyncState(entry.EntryId, SyncState.Synced);
        SweepSoon();
    }

    /// <summary>
    /// Sends a sweep off without waiting, unless the service is standing down.
    /// </summary>
    private void SweepSoon()
    {
        CancellationToken token = StopToken();
        // Once stopping, no new sweep is sent off.
        if (!token.IsCancellationRequested)
        {
            _ = Task.Run(() => Guarded(() => Sweep(token)), CancellationToken.None);
        }
    }

    public Task<SpaceReport> MeasureSpaceAsync(CancellationToken cancellationToken = default)
    {
        SpaceSample? seen = _space;
        // A fresh sample is returned without touching the disk. A missing root gives a default
        // report, and that is cached too.
        if (seen is not null && _now() - seen.At < SpaceKeptFor)
        {
            return Task.FromResult(seen.Report);
        }

        return Task.Run(() =>
        {
            var report = Directory.Exists(Root)
                ? new LocalSpace(Root, _exclusions).Measure(cancellationToken)
                : default;
            _space = new SpaceSample(report, _now());
            return report;
        }, cancellationToken);
    }

    /// <summary>
    /// Removes local copies of files whose bytes exist in the cloud. Returns null when a pass is
    /// already running.
    /// </summary>
    public async Task<FreedReport?> FreeSpaceAsync(CancellationToken cancellationToken = default)
    {
        // A second caller gets null rather than waiting. The finally resets the flag, even when
        // the token was already cancelled.
        if (Interlocked.CompareExchange(ref _freeing, 1, 0) != 0)
        {
            return null;
        }

        try
        {
            return await Task.Run(() =>
            {
                LocalIndex? index = _index;
                if (index is null || _placeholders is not { } placeholders)
                {
                    // Only placeholders can give their local copies back.
                    return default;
                }

                var result = new LocalSpace(Root, _exclusions)
                    .Free(index, _work ?? new PendingWork(index), placeholders, cancellationToken);
                // Dropping the cached sample makes the next measurement read the disk again.
                _space = null;
                return result;
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            Interlocked.Exchange(ref _freeing, 0);
        }
    }

    /// <summary>
    /// Saves the settings and applies them: new rates at once, a changed exclusion list with a
    /// sweep, changed transfer settings with a wake.
    /// </summary>
    public void UpdateSettings(ClientSettings next)
    {
        ArgumentNullException.ThrowIfNull(next);
        ClientSettings previous;
        using (_settingsGate.EnterScope())
        {
            // Saving comes first. If the save throws, nothing is applied.
            _store.Save(next);
            previous = _preferences;
            _preferences = next;
            _uploads.BytesPerSecond = next.UploadBytesPerSecond;
            _downloads.BytesPerSecond = next.DownloadBytesPerSecond;
            // The comparison is ordinal and order-sensitive, so reordering the list counts as a
            // change.
            if (!previous.Exclusions.SequenceEqual(next.Exclusions, StringComparer.Ordinal))
            {
                _exclusions.Use(next.Exclusions);
            }
        }

        // The sweep runs outside the gate.
        if (!previous.Exclusions.SequenceEqual(next.Exclusions, StringComparer.Ordinal))
        {
            // What the list excludes is now part of what the local side is.
            SweepSoon();
        }

        if (previous.Transfers != next.Transfers)
        {
            Wake();
        }

        Refresh();
    }

    /// <summary>
    /// Whether the application's window is open; opening it wakes the read loop.
    /// </summary>
    public bool WindowOpen
    {
        get => _windowOpen;
        set
        {
            _windowOpen = value;
            if (value)
            {
                WakeFeed();
            }
        }
    }

    /// <summary>
    /// Whether the desktop session is locked. Clearing the lock wakes the read loop at once
    /// rather than leaving the next read a full rest away.
    /// </summary>
    public bool SessionLocked
    {
        get => _sessionLocked;
        set
        {
            _sessionLocked = value;
            if (!value)
            {
                WakeFeed();
            }
        }
    }

    /// <summary>
    /// The code of the cloud's last refusal of the feed, or null when it answers.
    /// </summary>
    public string? Refusal => _refusal;

    /// <summary>
    /// Called when network connectivity returns, so the pull and any failed transfers run
    /// without waiting for the next cycle or a manual retry.
    /// </summary>
    public void Resumed()
    {
        // Stirring first makes the next pace see fresh activity.
        Stir();
        NetworkBack();
        Wake();
        WakeFeed();
    }

    /// <summary>
    /// Whatever failed because the network was not there is retried at once.
    /// </summary>
    private void NetworkBack()
    {
        Safely(() =>
        {
            if ((_work?.Expedite(SyncWorker.NetworkCodes) ?? 0) > 0)
            {
                _worker?.Nudge();
            }

            return true;
        });
    }

    /// <summary>
    /// Records activity, for the pacing of the loop.
    /// </summary>
    private void Stir()
    {
        Interlocked.Exchange(ref _stirredAt, _now().UtcTicks);
    }

    /// <summary>
    /// How long the loop should rest now. An operator's figure wins outright.
    /// </summary>
    private TimeSpan Pace()
    {
        if (_settings.FeedEvery is { } chosen)
        {
            return chosen;
        }

        // Zero means nothing has stirred yet, which the pacing gets as no last activity.
        long last = Interlocked.Read(in _stirredAt);
        TransferConditions conditions = SystemConditions.Read();
        return FeedPace.For(new FeedMoment
        {
            Now = _now(),
            LastActivity = last == 0 ? null : new DateTimeOffset(last, TimeSpan.Zero),
            WindowOpen = _windowOpen,
            SessionLocked = _sessionLocked,
            SavingEnergy = conditions.SavingEnergy,
        });
    }

    /// <summary>
    /// A pacing answer that throws must not throw the loop with it.
    /// </summary>
    private TimeSpan Paced()
    {
        try
        {
            return Pace();
        }
        catch (Exception ex) when (ex is not OutOfMemoryException)
        {
            FeedFailed(ex);
            return FeedPace.Background;
        }
    }

    /// <summary>
    /// Cuts the loop's current rest short.
    /// </summary>
    private void WakeFeed()
    {
        try
        {
            // Only one wake is left pending. Two callers can both see zero, and the second release
            // is caught below.
            if (_feedWake.CurrentCount == 0)
            {
                _feedWake.Release();
            }
        }
        catch (SemaphoreFullException)
        {
        }
        catch (ObjectDisposedException)
        {
            // Disposed between the check and the release: nothing is left to wake.
        }
    }

    /// <summary>
    /// A rest, cut short the moment somebody asks. Reports false once the service is stopping.
    /// </summary>
    private async Task<bool> RestAsync(TimeSpan wait, CancellationToken cancellationToken)
    {
        try
        {
            // A release and a timeout both end the rest. Only the stop makes this report false.
            await _feedWake.WaitAsync(wait, cancellationToken).ConfigureAwait(false);
            return !cancellationToken.IsCancellationRequested;
        }
        catch (Exception ex) when (ex is OperationCanceledException or ObjectDisposedException)
        {
            // The whole service is stopping.
            return false;
        }
    }

    /// <summary>
    /// Every failure of a read reaches here. A refusal the cloud names is kept for the status,
    /// and the kind of error is noted once per run of the same failure.
    /// </summary>
    private void FeedFailed(Exception ex)
    {
        string? code = ex switch
        {
            SignedOutException => "signed_out",
            AccountStateException state => state.State,
            _ => null,
        };

        // No code says nothing about the refusal: clearing it is FeedAnswered's to do.
        if (code != null && !string.Equals(_refusal, code, StringComparison.Ordinal))
        {
            _refusal = code;
            Refresh();
        }

        string name = ex.GetType().Name;
        // Exchange returns the previous name, so a run of the same failure is noted once. For
        // example, three HttpRequestExceptions in a row give one note.
        if (!string.Equals(Interlocked.Exchange(ref _feedNoted, name), name, StringComparison.Ordinal))
        {
            Journal.Note("flux", $"lecture en échec : {name}");
        }

        IndexFailed(ex);
    }

    /// <summary>
    /// A read that answered ends the outage, which is noted once, and clears the refusal.
    /// </summary>
    private void FeedAnswered()
    {
        // A non-null value means an outage had been noted. Transfers that failed for lack of
        // network are retried.
        if (Interlocked.Exchange(ref _feedNoted, null) is not null)
        {
            Journal.Note("flux", "rétabli");
            NetworkBack();
        }

        if (_refusal is not null)
        {
            // Transfers that waited on a sign-out can go again.
            if (string.Equals(_refusal, "signed_out", StringComparison.Ordinal)
                && (Safely(() => _work?.BringForward(["signed_out"])) ?? 0) > 0)
            {
                _worker?.Nudge();
            }

            _refusal = null;
            Refresh();
        }
    }

    /// <summary>
    /// Opens the index, setting aside a damaged database first and rebuilding one that cannot
    /// be used.
    /// </summary>
    private static LocalIndex OpenIndex(string path, Exception? damage)
    {
        // Damage is set aside only when the file exists. Otherwise a new index is simply opened.
        if (damage is not null && File.Exists(path))
        {
            IndexRecovery.SetAside(path, damage);
        }

        try
        {
            return LocalIndex.Open(path);
        }
        catch (Exception ex) when (IndexRecovery.Unusable(ex))
        {
            Journal.Note("index", $"inutilisable ({ex.GetType().Name}), mis de côté et reconstruit");
            IndexRecovery.SetAside(path, ex);
            // This second open is not guarded, so a failure here reaches the caller.
            return LocalIndex.Open(path);
        }
    }

    /// <summary>
    /// Exchanging consumes the recorded damage, so it is set aside only once.
    /// </summary>
    private LocalIndex OpenIndex(string path) => OpenIndex(path, Interlocked.Exchange(ref _damage, null));
}
