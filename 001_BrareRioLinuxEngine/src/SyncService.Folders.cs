using System.Globalization;
using System.Net.Http;
using System.Runtime.InteropServices;
using BrareRio.Core;
using BrareRio.Core.Api;
using BrareRio.Core.Engine;
using BrareRio.Core.Index;
using BrareRio.Linux.Engine.CloudFiles;
using BrareRio.Linux.Engine.FullCopy;

namespace BrareRio.Linux.Engine;

public sealed partial class SyncService : IDisposable
{
    public static readonly TimeSpan SweepEvery = TimeSpan.FromHours(6);

    public static readonly TimeSpan AccountEvery = TimeSpan.FromMinutes(5);
    public static readonly TimeSpan AccountAfterUpload = TimeSpan.FromSeconds(30);

    /// <summary>
    /// The patience between looks at the account while something is held.
    /// </summary>
    public static readonly TimeSpan AccountWhileHeld = TimeSpan.FromMinutes(1);

    public static readonly TimeSpan DriveRefusalLimit = TimeSpan.FromMinutes(10);

    /// <summary>
    /// How long a file deleted at the service lingers on the drive before it
    /// vanishes. Zero: there is no grace.
    /// </summary>
    public static readonly TimeSpan BackupGrace = TimeSpan.Zero;

    private static readonly TimeSpan SpaceKeptFor = TimeSpan.FromSeconds(30);

    private static readonly HttpClient Avatars = ClientHttp.Create(null, TimeSpan.FromSeconds(15));

    private static readonly TimeSpan LapseMargin = TimeSpan.FromMilliseconds(250);

    private static readonly TimeSpan ExplorerPatience = TimeSpan.FromSeconds(30);

    private static readonly TimeSpan LinkPatience = TimeSpan.FromSeconds(30);

    private static readonly TimeSpan BadgesEvery = TimeSpan.FromSeconds(10);

    public bool IsFullCopy => _copy is not null;

    /// <summary>
    /// Pending only while the first-run choice is open, cloud files are not in use (setting off or
    /// no sync-root support), and no confirmed full-copy selection exists.
    /// </summary>
    public bool FoldersPending =>
        _firstRun.Pending
        && (!_settings.CloudFiles || !SyncRootRegistration.IsAvailable())
        && (_copy is not { } copy || !copy.Selection.Confirmed);

    /// <summary>
    /// While the first-run folder choice is pending, downloads are withheld
    /// on top of whatever the account already withholds.
    /// </summary>
    private IReadOnlySet<OperationKind> WithheldHere(IReadOnlySet<OperationKind> account)
    {
        if (!FoldersPending || account.Contains(OperationKind.Download))
            return account;
        // A new set, so the account's own set is left as it was.
        return new HashSet<OperationKind>(account) { OperationKind.Download };
    }

    public bool ConfirmFolders()
    {
        if (_copy is not { } copy)
            return false;
        // Confirming makes FoldersPending false, so the recomputation below lifts the download
        // hold that WithheldHere added.
        copy.Selection.Confirm();
        // Folders off at the choice screen wait; every sync pass skips the
        // downloads they would have made. Upload-only is fine from the
        // start; turning either on later downloads what accumulated.
        if (_work is { } work)
            lock (_gate)
                work.Withheld = WithheldHere(_withheld);
        DebugTrace.Note("dossiers", "choix du premier lancement confirmé");
        _worker?.Nudge();
        Refresh();
        return true;
    }

    /// <summary>
    /// The bytes the selection keeps on disk: every live file of the drive
    /// except those under an unchecked folder.
    /// </summary>
    public long? SelectedBytes()
    {
        if (_copy is not { } copy || _index is not { } index)
            return null;
        var off = copy.Selection.Unchecked.ToHashSet();
        long total = 0;
        var queue = new Queue<(IndexedEntry Entry, int Depth)>(
            TopOfDrive(index).Select(entry => (entry, 0)));
        while (queue.TryDequeue(out var take))
        {
            var (entry, depth) = take;
            // A dead entry adds nothing, and a dead folder's subtree is never walked.
            if (!entry.RemoteAlive)
                continue;
            if (entry.Kind != EntryKind.Folder)
            {
                total += entry.Size;
                continue;
            }
            // Skipping an unchecked folder drops its whole subtree. The 512 cap keeps a
            // parent-link cycle from looping, at the cost of undercounting anything deeper.
            if (off.Contains(entry.EntryId) || depth >= 512)
                continue;
            foreach (var child in index.Children(entry.EntryId))
                queue.Enqueue((child, depth + 1));
        }
        return total;
    }

    /// <summary>
    /// The folders directly at the root of the drive — or inside one of them —
    /// each with how much it holds and whether it is in the mirror. Null when
    /// there is no selection to show.
    /// </summary>
    public IReadOnlyList<SyncedFolder>? SyncedFolders(Guid? parent)
    {
        var index = _index;
        if (_copy is not { } copy || index is null)
            return null;
        var inherited = false;
        IReadOnlyList<IndexedEntry> children;
        if (parent is { } id)
        {
            var folder = index.Find(id);
            if (folder is not { Kind: EntryKind.Folder })
                return null;
            // When the parent itself is excluded, every child shows as unchecked and inherited,
            // whatever the unchecked set says.
            inherited = copy.Selection.Excludes(folder);
            children = index.Children(id);
        }
        else
            children = TopOfDrive(index);
        var off = copy.Selection.Unchecked.ToHashSet();
        var folders = new List<SyncedFolder>();
        folders.AddRange(children
            .Where(child => child is { Kind: EntryKind.Folder, RemoteAlive: true })
            .OrderBy(child => child.Name, StringComparer.CurrentCultureIgnoreCase)
            .Select(child =>
            {
                var (size, files, overflowed) = Measure(index, child.EntryId);
                // A parent flipped off leaves its subtree exactly as it
                // was, but the screen no longer owns it.
                return new SyncedFolder(
                    child.EntryId,
                    child.Name,
                    !inherited && !off.Contains(child.EntryId),
                    inherited,
                    overflowed,
                    size,
                    files);
            }));
        return folders.AsReadOnly();
    }

    /// <summary>
    /// Read from the index only, so the call is synchronous and waits for
    /// nothing.
    /// </summary>
    public long? FolderBytes(Guid folderId)
    {
        var index = _index;
        if (index?.Find(folderId) is not { Kind: EntryKind.Folder })
            return null;
        return Measure(index, folderId).Size;
    }

    public long? FreeLocalBytes()
    {
        // Null rather than zero when there is no drive to look at.
        try
        {
            return Directory.Exists(Root) ? new DriveInfo(Root).AvailableFreeSpace : null;
        }
        // The root can vanish between the check and the lookup, or the drive
        // may not be ready: absence is the answer a failed lookup is for.
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException)
        {
            return null;
        }
    }

    private static IReadOnlyList<IndexedEntry> TopOfDrive(LocalIndex index)
    {
        var roots = index.Children(null);
        // When a backup root, or the drive's root the fill stores as a parentless folder, sits at
        // the top, its children count as the top of the drive, and the other top-level entries are
        // not walked.
        var backup = roots.FirstOrDefault(entry => entry.Kind is EntryKind.BackupRoot or EntryKind.Folder);
        return backup is null ? roots : index.Children(backup.EntryId);
    }

    private static (long Size, int Files, bool Overflowed) Measure(LocalIndex index, Guid folderId)
    {
        long size = 0;
        var files = 0;
        var overflowed = false;
        var queue = new Queue<(Guid Folder, int Depth)>([(folderId, 0)]);
        while (queue.TryDequeue(out var take))
        {
            foreach (var child in index.Children(take.Folder))
            {
                if (!child.RemoteAlive)
                    continue;
                if (child.Kind == EntryKind.Folder)
                {
                    // Set only when the measured folder has a live subfolder directly under it.
                    // Deeper subfolders leave it unchanged.
                    overflowed |= take.Folder == folderId;
                    // A cycle in the index (bad parent link) would otherwise
                    // spin forever.
                    if (take.Depth < 512)
                        queue.Enqueue((child.EntryId, take.Depth + 1));
                    continue;
                }
                size += child.Size;
                files++;
            }
        }
        return (size, files, overflowed);
    }

    public bool UncheckFolder(Guid folderId)
    {
        if (_copy is not { } copy
            || _index is not { } index
            || index.Find(folderId) is not { Kind: EntryKind.Folder })
            return false;
        copy.Selection.Uncheck(folderId);
        // Pending work for files not yet on disk is cancelled; the sweep
        // removes what is already there.
        if (_work is { } work)
        {
            foreach (var file in FilesUnder(index, folderId))
            {
                if (!file.KnownToDisk)
                    work.Cancel(file.EntryId);
            }
        }
        SweepSoon();
        Refresh();
        return true;
    }

    private static IEnumerable<IndexedEntry> FilesUnder(LocalIndex index, Guid folderId)
    {
        var queue = new Queue<(Guid Folder, int Depth)>([(folderId, 0)]);
        while (queue.TryDequeue(out var current))
        {
            foreach (var child in index.Children(current.Folder))
            {
                // Unlike Measure, this does not check RemoteAlive, so files under dead folders are
                // yielded too. The index is read lazily, as the caller iterates.
                if (child.Kind == EntryKind.Folder)
                {
                    // The cap is what keeps a bad parent link from spinning
                    // the uncheck forever.
                    if (current.Depth < 512)
                        queue.Enqueue((child.EntryId, current.Depth + 1));
                    continue;
                }
                yield return child;
            }
        }
    }

    public bool CheckFolder(Guid folderId)
    {
        if (_copy is not { } copy
            || _index is not { } index
            || index.Find(folderId) is not { Kind: EntryKind.Folder })
            return false;
        copy.Selection.Check(folderId);
        // The stop token is taken before the task starts, so a stop requested later still reaches
        // the lay.
        var stop = StopToken();
        _ = Task.Run(() => Guarded(() =>
        {
            // Folders are laid and their identities recorded before the worker is nudged, so it
            // finds them in place. Refresh below runs without waiting for this.
            new TreeWriter(index, copy).Lay(stop);
            copy.RecordFolderIdentities();
            _worker?.Nudge();
        }), CancellationToken.None);
        Refresh();
        return true;
    }

    private void TidyUnchecked(CancellationToken cancellationToken)
    {
        if (_copy is not { } copy || _index is not { } index || _work is not { } work)
            return;
        var off = copy.Selection.Unchecked;
        if (off is not { Count: > 0 })
            return;
        var scanner = new DiskScanner(Root, _exclusions);
        var removal = new CopyRemoval(
            index,
            work,
            scanner,
            copy.Root,
            new DiskWriter(index, scanner, copy, _settings.DeviceName).Aside,
            Remember);
        foreach (var id in off)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var before = index.Find(id);
            // This is read before Remove, which may change the entry. The counter counts only
            // folders that were actually on disk.
            var wasOnDisk = before?.KnownToDisk == true;
            removal.Remove(id, cancellationToken);
            if (wasOnDisk)
                Interlocked.Increment(ref _removals);
        }
        // This runs only after every unchecked folder has been handled.
        copy.Root.TidyPartial();
    }

    public int LongPathCount => Volatile.Read(ref _longPathCount);
    public int LongPathsKey => Volatile.Read(ref _longPathsKey);
    public IReadOnlyList<string> LongPaths() => _longPaths;

    /// <summary>
    /// Built on first use. It also creates the pending work if none exists yet.
    /// </summary>
    private DeletionGate Deletions() => _deletions ??= new DeletionGate(
        _index!,
        _work ??= new PendingWork(_index!),
        new DiskScanner(Root, _exclusions),
        () => _worker?.Nudge(),
        () =>
        {
            Journal.Note("suppression", "rafale retenue, balayage demandé");
            SweepSoon();
        },
        null,
        null,
        ReconsiderReturned,
        () => _held);

    /// <summary>Long paths and refused names share one list key, so the key
    /// counts every change in either reading.</summary>
    internal void KeepLongPaths(PlanReport report)
    {
        var paths = report.LongPaths ?? [];
        // The change is judged against the old list before it is overwritten. The key moves only
        // on a real change, so a reader whose key still matches can skip rereading.
        var listedChanged = report.LongPathCount != LongPathCount
            || !paths.SequenceEqual(_longPaths, StringComparer.Ordinal);
        _longPaths = paths;
        Volatile.Write(ref _longPathCount, report.LongPathCount);
        if (listedChanged)
            Interlocked.Increment(ref _longPathsKey);
        KeepRefusedNames(report);
    }

    public int RefusedNameCount => Volatile.Read(ref _refusedNameCount);
    public IReadOnlyList<RefusedName> RefusedNames() => _refusedNames;

    private void KeepRefusedNames(PlanReport report)
    {
        var names = report.RefusedNames ?? [];
        var changed = report.RefusedNameCount != RefusedNameCount
            || !names.SequenceEqual(_refusedNames);
        _refusedNames = names;
        // This bumps the same key as long paths, so one check covers both lists.
        Volatile.Write(ref _refusedNameCount, report.RefusedNameCount);
        if (changed)
            Interlocked.Increment(ref _longPathsKey);
    }

    /// <summary>A refused name not seen before asks for a sweep.</summary>
    private void NoticeRefusedNames(PlanReport report)
    {
        var names = report.RefusedNames;
        if (names is { Count: > 0 }
            && names.Any(name => !_refusedNames.Contains(name)))
            SweepSoon();
    }

    private void ForgetSweepFindings()
    {
        // An empty report clears both lists through the normal path, which bumps the key if
        // anything had been listed.
        KeepLongPaths(new PlanReport { Held = [], LongPaths = [] });
        Interlocked.Exchange(ref _confirmedDeletions, null);
        _held = [];
        Interlocked.Exchange(ref _heldBytes, 0);
    }

    /// <summary>
    /// The exchange lets exactly one caller dispose the gate. The next Deletions() call builds a
    /// new one.
    /// </summary>
    private void CloseDeletions() => Interlocked.Exchange(ref _deletions, null)?.Dispose();

    public int Restorations => Volatile.Read(ref _restorations);

    private async Task FillAsync(
        Session session, LocalIndex index, ChangeApplier applier, CancellationToken cancellationToken)
    {
        try
        {
            // The inner try handles a stale cursor. The outer catch also covers a restore reported
            // during the snapshot read that follows it.
            try
            {
                await session.FillAsync(index, applier, cancellationToken).ConfigureAwait(false);
            }
            catch (ResyncRequiredException)
            {
                // The cursor outlived the service's log: the answer is the
                // catalogue as it stands, read from a fresh snapshot.
                Journal.Note("flux", "resynchronisation depuis un instantané");
                DebugTrace.Note("remplissage", "curseur trop ancien, instantané");
                // The applier is reset before the second read, so the snapshot is applied to a
                // fresh state rather than on top of the half-read log.
                applier.Restart();
                await session.FillAsync(index, applier, cancellationToken).ConfigureAwait(false);
            }
        }
        catch (CatalogRestoredException)
        {
            DebugTrace.Note("remplissage", "catalogue restauré, instantané sans suppression");
            await AfterRestoreAsync(
                applier,
                () => session.FillAsync(index, applier, cancellationToken)).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Reads again while the service keeps reporting a restore, at most three times in all: reads 1
    /// and 2 that hit CatalogRestoredException loop round, and the failure of read 3 escapes. This
    /// overload counts in Restorations only the restarts that begin a restore, not every read.
    /// </summary>
    private async Task<T> AfterRestoreAsync<T>(
        ChangeApplier applier,
        Func<Task<T>> read)
        => await AfterRestoreAsync(
            applier,
            read,
            () => Interlocked.Increment(ref _restorations));

    /// <summary>
    /// Reads again while the service keeps reporting a catalogue restore, at
    /// most three times; the final attempt's failure escapes.
    /// </summary>
    internal static async Task<T> AfterRestoreAsync<T>(
        ChangeApplier applier,
        Func<Task<T>> read,
        Action begun)
    {
        ArgumentNullException.ThrowIfNull(applier);
        ArgumentNullException.ThrowIfNull(read);
        ArgumentNullException.ThrowIfNull(begun);
        var attempt = 1;
        while (true)
        {
            // RestartAfterRestore runs before every read, retries included. Begun fires only when
            // it returns true; later rounds only log.
            if (applier.RestartAfterRestore())
            {
                Journal.Note(
                    "flux",
                    "catalogue restauré sur le serveur : resynchronisation sans suppression");
                begun();
            }
            else
                Journal.Note(
                    "flux",
                    "catalogue restauré de nouveau : instantané repris, toujours sans suppression");
            try
            {
                return await read().ConfigureAwait(false);
            }
            catch (CatalogRestoredException) when (attempt < RestoreRestarts)
            {
                attempt++;
            }
        }
    }

    private static bool Settled(ChangeApplier applier)
    {
        // False until the applier holds a restore outcome. Each call that finds one logs it again.
        if (applier.Restored is not { } outcome)
            return false;
        Journal.Note("flux", string.Create(
            CultureInfo.InvariantCulture,
            $"resynchronisation sans suppression terminée : {outcome.Kept} éléments absents du drive gardés ici, {outcome.Reopened} fichiers à comparer"));
        return true;
    }

    /// <returns>How many files were detached from the drive or, failing
    /// that, marked out of sync.</returns>
    internal static int Loosen(LocalIndex index, IPlaceholders placeholders)
    {
        // Only these disk-side failures are absorbed. Any other exception escapes and ends the
        // loop.
        static bool IsDisk(Exception exception) =>
            exception is COMException or IOException
            or UnauthorizedAccessException or NotSupportedException;

        ArgumentNullException.ThrowIfNull(index);
        ArgumentNullException.ThrowIfNull(placeholders);
        // A file counts whether it was detached or only lost its in-sync flag. For example, 10
        // paths with 7 detached, 2 flagged and 1 failing both gives 9.
        var loosened = 0;
        var paths = ChangeApplier.TakeLoose(index);
        foreach (var path in paths)
        {
            try
            {
                placeholders.Disown(path);
                loosened++;
            }
            catch (Exception exception) when (IsDisk(exception))
            {
                // Detaching failed: at least drop the in-sync flag.
                try
                {
                    placeholders.SetInSync(path, inSync: false);
                    loosened++;
                }
                catch (Exception error) when (IsDisk(error))
                {
                }
            }
        }
        // Nothing is logged when there were no loose files.
        if (paths.Count > 0)
            Journal.Note("flux", string.Create(
                CultureInfo.InvariantCulture,
                $"après restauration : {loosened}/{paths.Count} fichiers détachés du drive"));
        return loosened;
    }

    internal static async Task ResyncAsync(
        Session session,
        LocalIndex index,
        ChangeApplier applier,
        List<Guid> trashed,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(session);
        ArgumentNullException.ThrowIfNull(index);
        ArgumentNullException.ThrowIfNull(applier);
        ArgumentNullException.ThrowIfNull(trashed);
        // The applier is reset before reading from the index's cursor.
        applier.Restart();
        await ReadSnapshotAsync(session, index, applier, trashed, cancellationToken).ConfigureAwait(false);
    }

    internal static async Task<int> ReadSnapshotAsync(
        Session session,
        LocalIndex index,
        ChangeApplier applier,
        List<Guid> trashed,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(session);
        ArgumentNullException.ThrowIfNull(index);
        ArgumentNullException.ThrowIfNull(applier);
        ArgumentNullException.ThrowIfNull(trashed);
        var pages = 0;
        await foreach (var page in session.Client.ReadChangesAsync(index.Cursor, 500, cancellationToken).ConfigureAwait(false))
        {
            // A restore is checked for before each page is applied, so a restore reported mid-read
            // stops the page from landing on stale state.
            await session.HearRestoreAsync(applier, cancellationToken).ConfigureAwait(false);
            // This appends to the caller's list and never clears it, so ids from earlier reads
            // stay.
            trashed.AddRange(applier.Apply(page).Trashed);
            pages++;
        }
        // Paths are repaired once the whole snapshot is applied.
        index.RepairAllPaths();
        // Zero when the service returned no pages.
        return pages;
    }

    /// <summary>
    /// Null without an index. Otherwise this is the entries refused for access or quota, followed
    /// by those waiting for room.
    /// </summary>
    private List<IndexedEntry>? WaitingForYouAccess()
        => _index is not { } index
            ? null
            : [
                ..index.Unsettled()
                    .Where(
                        entry => entry.SyncState is SyncState.AccessRefused or SyncState.QuotaRefused),
                ..(_work is { } work ? AccountAccess.WaitingForRoom(index, work) : [])
            ];

    /// <summary>
    /// With no account reading, usage counts as unlimited room, so space checks do not hold work
    /// back.
    /// </summary>
    private long AvailableBytes() => _account?.Usage.AvailableBytes ?? long.MaxValue;
}
