using System.Collections.Concurrent;
using System.Globalization;
using BrareRio.Linux.Engine.Backups;
using BrareRio.Core;
using BrareRio.Core.Index;
using BrareRio.Core.Transfer;
using BrareRio.Linux.Engine.CloudFiles;

namespace BrareRio.Linux.Engine;

public sealed partial class SyncService : IDisposable
{
    private IPlaceholders? Markers(string folder) => _backupRoots?.For(folder);

    // What the people next to the face are to say, in the language they read it in.
    private string Voice() => Locale;

    private void Replanned(System.Collections.Generic.IReadOnlyList<System.Guid> ids)
    {
        // The worker is woken only when reconsidering actually queued something.
        if ((_planner?.Reconsider(ids).Queued ?? 0) > 0) _worker?.Nudge();
    }

    private sealed record SpaceSample(SpaceReport Report, DateTimeOffset At);

    private readonly record struct Face(
        SyncStatus Status,
        SyncStage Stage,
        bool AwaitingBrowser,
        string? Trouble,
        bool Paused,
        DateTimeOffset? PausedUntil,
        string Locale,
        DateTimeOffset? LastSyncedAt,
        long LatestActivity,
        string? Account,
        string? Name,
        string? Plan,
        string? AccountUrl,
        BackupTally Backups,
        int HeldDeletions,
        long HeldBytes,
        string? AvatarKey,
        string? Refusal,
        int LongPaths,
        int LongPathsKey,
        int ProblemsKey,
        DateTimeOffset? GraceDownloadUntil = null,
        DateTimeOffset? GraceDeleteAt = null,
        bool DownloadsSuspended = false);

    private sealed class SeenLately
    {
        private static readonly TimeSpan Again = TimeSpan.FromMinutes(1);

        /// The time, in ticks, of the last sweep. Read and claimed with <c>Interlocked</c> rather than taken under a lock —
        /// two callers racing on it achieve nothing, because entries younger than <see cref="Again"/> are skipped either way.
        private long _sweptAt;
        private readonly ConcurrentDictionary<Guid, DateTimeOffset> _seen = new();

        /// True if this came up recently, recording it either way.
        public bool Recently(Guid id, DateTimeOffset now)
        {
            // An id seen less than a minute ago returns true without its time being refreshed, so
            // the window runs from the first sighting. Seen at 0 s gives false, at 30 s true, and
            // at 61 s false again.
            if (_seen.TryGetValue(id, out var then) && now - then < Again) return true;

            // Throttled rather than weighed every time.
            var swept = Interlocked.Read(ref _sweptAt);
            // Sweeps only once more than 256 ids are held, and at most once a minute. The
            // compare-exchange lets just the caller that claimed the new sweep time walk the
            // entries.
            if (_seen.Count > 256 && now.UtcTicks - swept >= Again.Ticks && Interlocked.CompareExchange(ref _sweptAt, now.UtcTicks, swept) == swept)
                foreach (var (other, at) in _seen) if (now - at >= Again) _seen.TryRemove(other, out _);

            _seen[id] = now;
            return false;
        }

        public void Clear() => _seen.Clear();
    }

    private sealed partial class Hydrations : IHydrationWatch
    {
        internal const int LinesAMinute = 10;

        private SyncService owner;
        public Hydrations(SyncService owner) => this.owner = owner;
        private readonly Lock _lines = new();
        private DateTimeOffset _minute;
        private int _written, _left;

        public IProgress<long> Begin(HydrationRequest request)
        {
            var entry = owner._index?.Find(request.Identity.EntryId);
            var path = entry?.SyncedPath ?? entry?.RemotePath ?? entry?.Name ?? string.Empty;
            return owner.Transfers.Start(TransferDirection.Download, entry?.Name ?? Path.GetFileName(path), path, request.FileSize);
        }

        public void Ended(HydrationRequest request, HydrationOutcome outcome, IProgress<long> progress)
        {
            (progress as IDisposable)?.Dispose();

            // A failed fetch returns here, so it never also gets a slow line.
            if (!outcome.Succeeded) { Failed(request, outcome); return; }
            if (outcome.Elapsed >= SlowFetch) Slow(request, outcome);

            // A byte range ends where the file does, and a window from somewhere past the halfway point still
            // completes it. Judging by the length asked for would tell the history of every resume, and every
            // window of an attempt that was abandoned partway along — both of which inflated the count.
            var (begin, _) = HydrationHandler.Align(request.Offset, request.Length, request.FileSize);
            // Only a window that reaches the end of the file counts as a download. From 600 in a
            // 1000-byte file, 400 bytes served completes it.
            if (begin + outcome.BytesServed < request.FileSize) return;

            var id = request.Identity.EntryId;
            var end = owner._now();
            // Records the id as well, so several completions of one entry within a minute make one
            // activity.
            if (owner._hydrated.Recently(id, end)) return;

            var entry = owner._index?.Find(id);
            if (entry is null) return;

            owner.Remember(new() { At = end, Direction = ActivityDirection.Down, Kind = ActivityKind.Hydrated, EntryId = id, Name = entry.Name, Path = entry.SyncedPath ?? entry.RemotePath ?? entry.Name, Size = request.FileSize });
        }

        private void Failed(HydrationRequest request, HydrationOutcome outcome)
        {
            var now = owner._now();

            // A failure with unanswered length returns before the per-entry check, so that entry
            // is not marked as seen.
            if (outcome.UnansweredLength > 0 || owner._hydrationFailures.Recently(request.Identity.EntryId, now)) return;
            if (!Line(now)) return;

            Journal.Note(
                "hydratation",
                string.Create(CultureInfo.InvariantCulture,
                $"échec 0x{outcome.Status:X8} : {outcome.BytesServed} octets servis, " +
                $"{request.Length} demandés à {request.Offset} sur {request.FileSize}, " +
                $"{outcome.Retries} requêtes reprises en {outcome.Elapsed.TotalSeconds:0.0} s"));
        }

        private void Slow(HydrationRequest request, HydrationOutcome outcome)
        {
            if (!Line(owner._now())) return;

            Journal.Note(
                "hydratation",
                string.Create(CultureInfo.InvariantCulture,
                $"lente : {outcome.BytesServed} octets sur {request.FileSize} en " +
                $"{outcome.Elapsed.TotalSeconds:0.0} s, {outcome.Retries} requêtes reprises"));
        }

        /// <summary>
        /// The lines say something changed; they do not need to be all of it.
        /// </summary>
        private bool Line(DateTimeOffset now)
        {
            (int, DateTimeOffset) left = default;
            lock (_lines)
            {
                // When a new window opens, the previous window's dropped count is taken here. It
                // is reported only after the lock is released, so journal writing never happens
                // while the lock is held.
                if (now - _minute >= Again) { left = (_left, _minute); _minute = now; _left = 0; _written = 0; }

                // Once LinesAMinute lines have been written in a window, later lines are only
                // counted and reported as left out.
                if (_written >= LinesAMinute) { _left++; return false; }
                _written++;
            }

            NoteLeftOut(left.Item1, left.Item2);
            return true;
        }

        public void Flush()
        {
            (int, DateTimeOffset) left;
            // Hands over the dropped count but leaves the window start and the written count
            // alone, so the current window's budget still applies after a flush.
            lock (_lines) { left = (_left, _minute); _left = 0; }
            NoteLeftOut(left.Item1, left.Item2);
        }
    }
}
