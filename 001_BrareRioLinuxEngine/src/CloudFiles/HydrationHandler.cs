using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;

using BrareRio.Core.Api;
using BrareRio.Core.Auth;
using BrareRio.Core.Transfer;

namespace BrareRio.Linux.Engine.CloudFiles;

/// <summary>
/// Brings ranges of one file back from the cloud at the request of the kernel and reports progress while it does.
/// </summary>
/// <remarks>
/// A range is cut into blocks and downloaded over several lanes. When a lane comes idle while another request still has a long
/// way to go, that request's remainder is cut and the cut-off part is handed to the idle lane. A lane that delivers nothing at all
/// for the stall time is put down, and its remainder goes to the next free lane.
/// </remarks>
public sealed class HydrationHandler
{
    /// <summary>The granularity of delivery: lengths and offsets in it are multiples of 4 kiB.</summary>
    public const int Alignment = 4096;

    /// <summary>Where a requested length runs to when it is not limited, as the kernel reports it.</summary>
    public const long ToTheEnd = -1;

    private readonly Downloader _downloader;
    private readonly ICloudFiles _cloud;
    private readonly IHydrationWatch? _watch;
    private readonly TimeProvider _time;
    private readonly HydrationTuning _tuning;
    private readonly DownloadSuspension? _suspension;
    private readonly PaceBoard _paces;
    private long _lastRequest;

    /// <param name="downloader">Fetches byte ranges of a file.</param>
    /// <param name="cloud">Announces progress and failures back to the cloud.</param>
    /// <param name="watch">Receives one record per hydration. Leave it unset to keep none.</param>
    /// <param name="time">Where times are read from.</param>
    /// <param name="tuning">How transfers are cut up, carried and put down.</param>
    /// <param name="suspension">Where the request of a definitively refused account ends.</param>
    public HydrationHandler(Downloader downloader, ICloudFiles cloud, IHydrationWatch? watch = null, TimeProvider? time = null,
        HydrationTuning? tuning = null, DownloadSuspension? suspension = null)
    {
        ArgumentNullException.ThrowIfNull(downloader);

        ArgumentNullException.ThrowIfNull(cloud);

        _downloader = downloader;
        _cloud = cloud;
        _watch = watch;
        _time = time ?? TimeProvider.System;
        _tuning = tuning ?? HydrationTuning.Default;
        _suspension = suspension;

        // A full buffer is handed over in one piece, so a chunk that is a multiple of the block
        // size keeps every mid-file delivery past the alignment check in Deliver.
        if (_tuning.Chunk <= 0 || _tuning.Chunk % Alignment != 0)
        {
            throw new ArgumentOutOfRangeException(nameof(tuning), "the chunk must be a positive multiple of 4096");
        }

        // Pieces are cut at segment boundaries, so an aligned segment keeps every piece start on a
        // block.
        if (_tuning.Segment <= 0 || _tuning.Segment % Alignment != 0 || _tuning.MinSplit % Alignment != 0)
        {
            throw new ArgumentOutOfRangeException(nameof(tuning), "the segment and the least split must be multiples of 4096");
        }

        if (_tuning.LanesPerFile <= 0 || _tuning.Lanes <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(tuning), "there must be lanes");
        }

        // The pace board belongs to the handler, so the best pace it reports spans every fetch
        // this handler runs, not only the current file.
        _paces = new PaceBoard(_time, _tuning.PaceMemory);

        Lanes = new HydrationLanes(_tuning.Lanes);
    }

    /// <summary>The lanes this handler is allowed to hold a connection on, shared with the downloads it is allowed to run at the same time.</summary>
    internal HydrationLanes Lanes { get; }

    internal HydrationTuning Tuning => _tuning;

    /// <summary>
    /// Widens a range to the blocks the cloud delivers it in, so that no block is left over between two reads of neighbouring pieces.
    /// </summary>
    public static (long Start, long Length) Align(long offset, long length, long fileSize)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(offset);

        ArgumentOutOfRangeException.ThrowIfNegative(length);

        ArgumentOutOfRangeException.ThrowIfNegative(fileSize);

        // The start is clamped to the file size so an empty result never points past the end.
        if (offset >= fileSize || length == 0)
        {
            // A request at or past the end of the file, or for nothing, covers nothing.
            return (Math.Min(offset, fileSize), 0);
        }

        // Worked example: offset 5000, length 3000, file 20000 gives start 4096 and end 8000,
        // which rounds up to 8192, so (4096, 4096). With a 6000-byte file the end is cut to 6000
        // instead.
        var start = offset - offset % Alignment;
        var end = offset + length;
        var remainder = end % Alignment;

        if (remainder != 0)
        {
            end += Alignment - remainder;
        }

        // Only the last block of the file may end up short of the alignment.
        end = Math.Min(end, fileSize);

        return (start, end - start);
    }

    /// <summary>
    /// Decides how much of a request is fetched and what an answer must be given.
    /// </summary>
    /// <param name="offset">Where the request starts within the file.</param>
    /// <param name="length">How many bytes were asked for.</param>
    /// <param name="fileSize">How long the file is.</param>
    /// <param name="optionalOffset">Where a known answer reaches. Negative when there is none.</param>
    /// <param name="optionalLength">How long a known answer is. <see cref="ToTheEnd"/> up to the end of the file, negative when unknown.</param>
    public static HydrationPlan Plan(long offset, long length, long fileSize, long optionalOffset, long optionalLength)
    {
        var (start, covered) = Align(offset, length, fileSize);
        var promised = start + covered;
        var plan = new HydrationPlan(start, covered, covered);

        // An answer that starts past the aligned end would leave a gap, so it is not joined on.
        if (covered == 0 || optionalOffset < 0 || optionalOffset > promised)
        {
            // Nothing past the request is usable, so the plan covers the request alone.
            return plan;
        }

        // An answer that reaches the end of the file is taken as far as it goes.
        var limit = optionalLength == ToTheEnd || (optionalLength > 0 && optionalLength >= fileSize - optionalOffset)
            ? fileSize
            : optionalLength > 0
                // A length that does not fill the last block is dropped down to the blocks behind it.
                ? optionalOffset + optionalLength - (optionalOffset + optionalLength) % Alignment
                // No usable length, so only what the kernel asked for can be handed up.
                : 0;

        // The plan is only ever widened, never narrowed. Worked example: offset 0, length 4096, a
        // 100000-byte file and an answer of 10000 bytes at 0 give a limit of 8192. The second
        // value stays 4096 and the third becomes 8192.
        return limit <= promised ? plan : new HydrationPlan(start, covered, limit - start);
    }

    public static HydrationPlan PlanFor(HydrationRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);

        return Plan(request.Offset, request.Length, request.FileSize, request.OptionalOffset, request.OptionalLength);
    }

    /// <summary>
    /// Answers a request the kernel put to the daemon, then returns.
    /// </summary>
    /// <param name="request">What the kernel asked for.</param>
    /// <param name="delivered">Receives what has reached the kernel within the cover, in the order it was handed over.</param>
    public Task<HydrationOutcome> ServeAsync(HydrationRequest request, Action<long, long>? delivered = null, CancellationToken cancellationToken = default)
    {
        return ServeAsync(request, delivered, null, cancellationToken);
    }

    internal async Task<HydrationOutcome> ServeAsync(HydrationRequest request, Action<long, long>? delivered, RangeSet? present, CancellationToken cancellationToken)
    {
        var plan = PlanFor(request);
        IProgress<long>? progress = null;

        // A failing watch must not cost the read, and progress stays null when there is no watch.
        Quietly(() => progress = _watch?.Begin(request));

        HydrationOutcome outcome;

        try
        {
            if (DownloadsRefused)
            {
                // The account's downloads are refused, so what is not on disk is failed without asking the cloud.
                outcome = Refuse(request, plan, present);
            }
            else
            {
                outcome = await new FileFetch(this, request, plan, progress, delivered, present, cancellationToken).RunAsync().ConfigureAwait(false);
            }
        }
        catch (Exception e) when (e is not OutOfMemoryException)
        {
            // Anything else breaks this one read only, not the mount.
            Quietly(() => _cloud.FailTransfer(request.Handle, request.Offset, Math.Max(request.Length, 1), CloudFileStatus.Of(e)));
            // A request of length zero is still failed over one byte, because FailTransfer above
            // is given at least 1.
            outcome = new HydrationOutcome(0, CloudFileStatus.Of(e));
        }

        Quietly(() => _watch?.Ended(request, outcome, progress));

        return outcome;
    }

    private bool DownloadsRefused => _suspension is { Closed: true };

    private static AccountStateException Suspended() => new("grace_download_expired", "the drive refuses this account's downloads");

    private HydrationOutcome Refuse(HydrationRequest request, HydrationPlan plan, RangeSet? present)
    {
        // The part not yet on disk is failed with a status of its own.
        var holes = present?.Holes(plan.Start, plan.OwedEnd) ?? [(plan.Start, plan.OwedEnd)];

        // Without a record of what is on disk, the whole span up to the owed end is failed.
        foreach (var (from, to) in holes)
        {
            Quietly(() => _cloud.FailTransfer(request.Handle, from, to - from, CloudFileStatus.AccessDenied));
        }

        // When nothing is missing, the request is answered with status 0 even though downloads are
        // refused.
        return new HydrationOutcome(0, holes.Count == 0 ? 0 : CloudFileStatus.AccessDenied);
    }

    /// <summary>Runs a call whose failure must not end the read.</summary>
    private static void Quietly(Action call)
    {
        try
        {
            call();
        }
        catch (Exception e) when (e is not OutOfMemoryException)
        {
            // Best effort only.
        }
    }

    /// <summary>How long to wait before the next try after <paramref name="failures"/> failures, with a jitter taken from <paramref name="draw"/>.</summary>
    internal static TimeSpan WaitAfter(int failures, HydrationTuning tuning, double draw)
    {
        // The first failure retries at once. Backoff only starts with the second.
        if (failures <= 1)
        {
            return TimeSpan.Zero;
        }

        // The exponent stops at 16 so the power stays finite before the cap applies. With a 1 s
        // start and failures = 5, this gives 2^3 = 8 s.
        var seconds = Math.Min(tuning.BackoffStart.TotalSeconds * Math.Pow(2, Math.Min(failures - 2, 16)), tuning.BackoffCap.TotalSeconds);

        // The jitter spreads the wait over 0.8 to 1.2 times its value: 8 s becomes 6.4 s to 9.6 s.
        return TimeSpan.FromSeconds(seconds * (0.8 + (Math.Clamp(draw, 0, 1) * 0.4)));
    }

    /// <summary>Whether a failure is worth another try.</summary>
    internal static bool Passing(Exception e) => e is not (SignedOutException or AccountStateException or ContentChangedException) && e switch
    {
        HttpRequestException { StatusCode: { } status } => (int)status >= 500 || status is HttpStatusCode.RequestTimeout or HttpStatusCode.TooManyRequests,
        // A connection that died while a response was coming in is a hiccup rather than a verdict.
        HttpRequestException or HttpIOException or IOException or TimeoutException => true,
        // A per-attempt deadline that ran out reads from within Stream.ReadAsync as an OperationCanceledException with the TimeoutException hanging off its inner exception.
        OperationCanceledException { InnerException: TimeoutException } => true,
        _ => false,
    };

    /// <summary>Whether a failure says that no connection was made.</summary>
    internal static bool Unreachable(Exception e) => e is HttpRequestException { StatusCode: null, HttpRequestError: HttpRequestError.NameResolutionError or HttpRequestError.ConnectionError };

    /// <summary>
    /// Keyed by request id, so a later sample of the same request replaces the earlier one rather
    /// than adding to it. Samples older than the memory are dropped on every read and write.
    /// </summary>
    private sealed class PaceBoard(TimeProvider time, TimeSpan memory)
    {
        private readonly Lock _gate = new();
        private readonly Dictionary<long, (long At, double Pace)> _seen = [];

        /// <summary>Records how fast one request has been moving, losing sight of whatever has already gone.</summary>
        public void Observe(long request, double pace)
        {
            // A request that has received nothing says nothing about the line.
            if (pace <= 0)
            {
                return;
            }

            lock (_gate)
            {
                _seen[request] = (time.GetTimestamp(), pace);

                Forget();
            }
        }

        /// <summary>The speed of the fastest request seen recently, or zero when there has been none.</summary>
        public double Best()
        {
            lock (_gate)
            {
                Forget();

                return _seen.Count == 0 ? 0 : _seen.Values.Max(s => s.Pace);
            }
        }

        private void Forget()
        {
            List<long>? stale = null;

            foreach (var (id, sample) in _seen)
            {
                if (time.GetElapsedTime(sample.At) > memory)
                {
                    (stale ??= []).Add(id);
                }
            }

            foreach (var id in stale ?? [])
            {
                _seen.Remove(id);
            }
        }
    }

    /// <summary>
    /// One pass over a range, from the answer it was met with to what both sides agree was owed.
    /// </summary>
    private sealed class FileFetch
    {
        private readonly record struct Waiting(long From, long To, int Failures, long NotBefore);

        private sealed class Request
        {
            private readonly CancellationTokenSource _stop;
            private readonly long _from;
            private readonly long _to;
            private readonly Lock _gate;
            private readonly byte[] _buffer;
            private long _end;
            private long _next;
            private int _held;
            private long _handedAt;
            private long _firstByte;
            private long _received;
            private long _lastByte;
            private volatile bool _dropped;
            private volatile bool _resumed;
            private volatile bool _stopping;
            private volatile bool _refused;

            public Request(FileFetch fetch, long id, long from, long to, int failures, HydrationLanes.Lane lane)
            {
                Fetch = fetch; Id = id; _from = from; _to = to; Failures = failures; Lane = lane;
                // Linked to the fetch's life, so cancelling the fetch also stops this connection.
                _stop = CancellationTokenSource.CreateLinkedTokenSource(fetch._life.Token);
                _gate = new Lock();
                _buffer = new byte[fetch._tuning.Chunk];
                // _to is what was asked of the server, and it never changes. _end can only shrink
                // when the tail is handed off, and Take stops the stream once it is reached.
                _end = to;
                _next = from;
                _handedAt = fetch._time.GetTimestamp();
                // Starting the last-byte clock at creation lets a connection that never answers
                // run into the stall limit.
                _lastByte = fetch._time.GetTimestamp();
                StartedAt = fetch._time.GetTimestamp();
                // Until Begin runs, the request looks finished. Start always calls Begin straight
                // after adding it.
                Finished = Task.CompletedTask;
            }

            private FileFetch Fetch { get; }

            public long Id { get; }

            public long Start => _from;

            public int Failures { get; }

            public HydrationLanes.Lane Lane { get; }

            public long StartedAt { get; }

            public Task Finished { get; private set; }

            public Exception? Error { get; private set; }

            public bool Refused => _refused;

            public bool Dropped => _dropped;

            public bool Resumed => _resumed;

            public bool Stopping => _stopping;

            public long Received => Interlocked.Read(ref _received);

            public long LastByte => Interlocked.Read(ref _lastByte);

            /// <summary>Where the range stands now, reading to the end of what the request was cut down to.</summary>
            public (long Next, long End) Left { get { lock (_gate) { return (_next, _end); } } }

            /// <summary>What is left to fetch here, held back part included.</summary>
            public long Remaining { get { lock (_gate) { return Math.Max(0, _end - (_next + _held)); } } }

            /// <summary>When the first byte of the range arrived, or zero while it has not.</summary>
            public long FirstByte => Interlocked.Read(ref _firstByte);

            /// <summary>The bytes taken in per second since the first one of them, or zero while nothing has been taken in.</summary>
            public double Pace()
            {
                var first = FirstByte;

                if (first == 0)
                {
                    return 0;
                }

                // Once finished, the pace is measured up to the last byte so that it does not
                // decay while the request waits to be reaped.
                var since = Finished.IsCompleted ? LastByte : Fetch._time.GetTimestamp();
                // The 10 ms floor keeps a first burst from giving an absurd pace. For example, 8
                // MiB over 2 s gives 4 MiB/s.
                var seconds = Math.Max(Fetch._time.GetElapsedTime(first, since).TotalSeconds, 0.01);

                return Received / seconds;
            }

            /// <summary>The time left to complete the remaining bytes based on the current download speed.</summary>
            public TimeSpan Eta()
            {
                var pace = Pace();

                // A request with no pace counts as never finishing, which ranks it first wherever
                // the time left is sorted on.
                return pace > 0 ? TimeSpan.FromSeconds(Remaining / pace) : TimeSpan.MaxValue;
            }

            public void Begin()
            {
                // The task is started without a token so that it always runs and Finished always
                // completes. Stopping goes through _stop instead.
                Finished = Task.Run(RunAsync, CancellationToken.None);
            }

            /// <summary>Closes the connection so its lane comes free, the part already handed over is kept and the rest is fetched again.</summary>
            public void Drop(bool resumed = false)
            {
                // Once a drop has been marked as resumed, it stays resumed even if it is dropped
                // again without the flag.
                _resumed |= resumed;
                _dropped = true;
                _stopping = true;

                // RunAsync disposes _stop when it ends, so a late drop may find it gone.
                try
                {
                    _stop.Cancel();
                }
                catch (ObjectDisposedException)
                {
                    // Already finished and put down, so there is nothing left to close.
                }
            }

            /// <summary>
            /// Leaves this request a share of what it still needs, and offers the rest to a lane that is idle.
            /// </summary>
            /// <param name="keep">The share, 0 to 1, that stays with this request.</param>
            /// <param name="least">What the kept part and what is cut off each need to amount to.</param>
            public (long Start, long End)? TrySplit(double keep, long least)
            {
                lock (_gate)
                {
                    var commonNext = _next + _held;
                    var commonLeft = _end - commonNext;

                    // Worked example: the next byte is at 1 MiB, the end at 9 MiB, the least is 1
                    // MiB and keep is 0.25. The split lands at 3 MiB, inside [2 MiB, 8 MiB], so
                    // 3..9 MiB is handed off and this request stops at 3 MiB.
                    if (commonLeft < 2 * least)
                    {
                        return null;
                    }

                    var split = commonNext + (long)(commonLeft * Math.Clamp(keep, 0.0, 1.0));
                    split = Math.Clamp(split, commonNext + least, _end - least);
                    // Rounding down keeps the handed-off start on a block boundary. The check
                    // below catches rounding that fell back onto the kept part.
                    split -= split % Alignment;

                    if (split <= commonNext || split >= _end)
                    {
                        return null;
                    }

                    var handedOff = (split, _end);
                    // The held bytes stay with this request, so nothing it has already taken in
                    // changes hands.
                    _end = split;

                    return handedOff;
                }
            }

            private async Task RunAsync()
            {
                try
                {
                    var fetch = Fetch;

                    // The range asked for runs to _to even after a split. Take returning false is
                    // what ends it at the cut.
                    await fetch._owner._downloader.StreamRangeAsync(
                        fetch._request.Identity.EntryId, _from, _to - _from,
                        (piece, _) => ValueTask.FromResult(Take(piece.Span)),
                        fetch._request.Identity.VersionId == Guid.Empty ? null : fetch._request.Identity.VersionId,
                        null, fetch._tuning.Stall, _stop.Token).ConfigureAwait(false);

                    // A pass that was refused says so itself, and one that delivered its last byte has already said that.
                    if (!_refused)
                    {
                        // Delivers the held tail, which may be short of a block only at the end of
                        // the file.
                        Finish();
                    }
                }
                catch (Exception e) when (e is not OutOfMemoryException)
                {
                    // Failures caused by a drop or by the kernel refusing are not errors of the
                    // connection, so they leave Error null and are not retried as failures.
                    if (!_stopping && !_refused)
                    {
                        Error = e;
                    }
                }
                finally
                {
                    // Whatever became of it, this pass is done.
                    _stopping = true;

                    // From here on Drop may only find a disposed source, and Judge leaves this
                    // request alone.
                    _stop.Dispose();
                }
            }

            /// <summary>Takes a piece off the cloud, hands whole chunks to the kernel and holds what is left of a chunk back.</summary>
            /// <returns>Whether more data is wanted.</returns>
            private bool Take(ReadOnlySpan<byte> piece)
            {
                var fetch = Fetch;
                var now = fetch._time.GetTimestamp();

                // Only the first arrival sets the first byte. Received also counts bytes past a
                // cut, which are then thrown away.
                Interlocked.CompareExchange(ref _firstByte, now, 0);
                Interlocked.Exchange(ref _lastByte, now);
                Interlocked.Add(ref _received, piece.Length);

                lock (_gate)
                {
                    while (!piece.IsEmpty)
                    {
                        // Each copy is bounded by the free space in the buffer, the piece, and
                        // what is left before _end, so bytes beyond a split are never taken.
                        var leftInLane = (int)Math.Min(Math.Min(_buffer.Length - _held, piece.Length), _end - (_next + _held));

                        if (leftInLane <= 0)
                        {
                            break;
                        }

                        piece[..leftInLane].CopyTo(_buffer.AsSpan(_held));

                        _held += leftInLane;
                        piece = piece[leftInLane..];

                        // A full chunk, or the last bytes before _end, is handed over without
                        // waiting.
                        if (_held == _buffer.Length || _next + _held == _end)
                        {
                            if (!Deliver(_held))
                            {
                                // The kernel took no more, so downloading stops.
                                return false;
                            }
                        }
                    }

                    var aligned = _held - _held % Alignment;

                    // Held bytes are otherwise only sent when a chunk fills. This sends their
                    // aligned part once they have waited HoldAtMost, so a slow line still shows
                    // progress.
                    if (aligned > 0 && fetch._time.GetElapsedTime(_handedAt) >= fetch._tuning.HoldAtMost && !Deliver(aligned))
                    {
                        return false;
                    }

                    // Returning false when _end is reached ends the stream at the cut rather than
                    // at _to.
                    return _next + _held < _end;
                }
            }

            /// <summary>Sends what has been held back for too long.</summary>
            public void Flush()
            {
                lock (_gate)
                {
                    var aligned = _held - _held % Alignment;

                    // Take only runs when data arrives, so the coordinator calls this on every
                    // turn to release bytes held on a line that has gone quiet.
                    if (aligned > 0 && !_refused && Fetch._time.GetElapsedTime(_handedAt) >= Fetch._tuning.HoldAtMost)
                    {
                        Deliver(aligned);
                    }
                }
            }

            private void Finish()
            {
                lock (_gate)
                {
                    // Only the end of the file may be left short of a whole block.
                    var final = _next + _held == Fetch.FileSize ? _held : _held - _held % Alignment;

                    if (final > 0)
                    {
                        Deliver(final);
                    }
                }
            }

            private bool Deliver(int count)
            {
                var fetch = Fetch;
                var offset = _next;

                // Only the file's last block may be handed over short.
                if (count % Alignment != 0 && offset + count != fetch.FileSize)
                {
                    throw new InvalidOperationException($"a transfer of {count} bytes at {offset} is neither aligned nor at the end of the file");
                }

                try
                {
                    // This runs under this request's lock, and Delivered then takes the fetch's
                    // reporting and range locks. Code holding those must not reach for a request's
                    // lock.
                    fetch.Cloud.TransferData(fetch._request.Handle, offset, _buffer.AsSpan(0, count));
                }
                catch (Exception e) when (e is not OutOfMemoryException)
                {
                    // The kernel will not take more data, so downloading on is wasted work.
                    _refused = true;

                    return false;
                }

                // _next moves only after the kernel has taken the bytes. The bytes still held are
                // not counted in Left, so after a drop they are fetched again.
                _next += count;
                _handedAt = fetch._time.GetTimestamp();
                _held -= count;

                if (_held > 0)
                {
                    // The unsent tail is moved to the front of the buffer, where Take appends
                    // behind it.
                    _buffer.AsSpan(count, _held).CopyTo(_buffer);
                }

                fetch.Delivered(offset, count);

                return true;
            }
        }

        private readonly HydrationHandler _owner;
        private readonly HydrationRequest _request;
        private readonly HydrationPlan _plan;
        private readonly IProgress<long>? _progress;
        private readonly Action<long, long>? _delivered;
        private readonly CancellationToken _withdrawn;
        private readonly CancellationTokenSource _life;
        private readonly HydrationTuning _tuning;
        private readonly TimeProvider _time;
        private readonly long _startedAt;
        /// <summary>
        /// Ceiling of length over segment: 10 MiB with 4 MiB segments gives 3. The cap keeps
        /// MaxRestarts and the exploration limit, which add this in, from overflowing.
        /// </summary>
        private readonly int _blocks;
        private long _quietSince;
        private long _queuedFor;
        private long _queuedSince;
        private long _lastDelivery;
        private long _lastTurn;
        private long _unreachableSince;
        private long _lastUnreachable;
        private int _pauses;
        private long _lastReport;
        private long _reported;
        private int _restarts;
        private int _explorations;
        private long _lastExploration;
        private int _retries;
        private int _unreachable;
        private Exception? _lastError;
        private Exception? _fatal;
        private bool _refused;
        private Task<HydrationLanes.Lane>? _firstLane;
        private readonly List<Waiting> _waiting = [];
        private readonly List<Request> _running = [];
        private readonly RangeSet _done = new();
        private readonly Lock _gate = new();
        private readonly Lock _reporting = new();
        private readonly List<HydrationLanes.Lane> _spares = [];

        public FileFetch(HydrationHandler owner, HydrationRequest request, HydrationPlan plan,
            IProgress<long>? progress, Action<long, long>? delivered, RangeSet? present,
            CancellationToken withdrawn)
        {
            _owner = owner; _request = request; _plan = plan; _progress = progress; _delivered = delivered; _withdrawn = withdrawn;
            _life = CancellationTokenSource.CreateLinkedTokenSource(withdrawn);
            _tuning = owner._tuning;
            _time = owner._time;
            _startedAt = _time.GetTimestamp();
            _quietSince = _startedAt;
            _lastDelivery = _startedAt;
            _lastTurn = _startedAt;
            _blocks = (int)Math.Min(int.MaxValue / 2, (plan.Length + _tuning.Segment - 1) / _tuning.Segment);

            if (plan.Length <= 0)
            {
                return;
            }

            // What is already on disk goes into _done, so progress counts it and Withdrawn and
            // Fail never name it as missing.
            if (present is not null && present.Within(plan.Start, plan.End) > 0)
            {
                // Only what the file does not hold yet is fetched.
                foreach (var (from, to) in present.Holes(plan.Start, plan.End))
                {
                    _waiting.Add(new Waiting(from, to, 0, 0));
                }

                foreach (var (from, to) in Covered(present, plan.Start, plan.End))
                {
                    _done.Add(from, to);
                }

                return;
            }

            var middle = plan.Start + plan.Length / 2;
            middle -= middle % Alignment;
            // Worked example: a 1 MiB range with a 128 KiB least split halves at 512 KiB. Both
            // halves reach the 256 KiB minimum, so two lanes can start at once.
            if (plan.End <= NextBoundary(plan.Start)
                && middle - plan.Start >= 2 * _tuning.MinSplit && plan.End - middle >= 2 * _tuning.MinSplit)
            {
                // A range that fits in one segment is cut in two, so the halves can be met by separate lanes at the same time.
                _waiting.Add(new Waiting(plan.Start, middle, 0, 0));
                _waiting.Add(new Waiting(middle, plan.End, 0, 0));
            }
            else
            {
                // Cut up later, as connections take it on.
                _waiting.Add(new Waiting(plan.Start, plan.End, 0, 0));
            }
        }

        private ICloudFiles Cloud => _owner._cloud;

        private HydrationLanes Lanes => _owner.Lanes;

        private bool Limited => _owner._downloader.Limited;

        private long FileSize => _request.FileSize;

        private TimeSpan Since(long timestamp) => _time.GetElapsedTime(timestamp);

        public async Task<HydrationOutcome> RunAsync()
        {
            // Nothing is owed, so the fetch answers at once and never asks for a lane.
            if (_plan.Owed == 0)
            {
                _life.Dispose();

                return AnswerEmpty();
            }

            Report(force: true);

            try
            {
                return await CoordinateAsync().ConfigureAwait(false);
            }
            finally
            {
                // Every connection is stopped, and each one is waited for before its lane is given
                // back, so a lane is never freed while its connection still runs.
                _life.Cancel();

                foreach (var request in _running)
                {
                    await request.Finished.ConfigureAwait(false);

                    request.Lane.Dispose();
                }

                _running.Clear();

                ReturnSpares();

                // A lane may still be queued. It is awaited so that one handed out late is given
                // back rather than lost.
                if (_firstLane is not null)
                {
                    try
                    {
                        (await _firstLane.ConfigureAwait(false)).Dispose();
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancelled before a lane was handed out.
                    }
                }

                _life.Dispose();
            }
        }

        private HydrationOutcome AnswerEmpty()
        {
            // A read at or past the end of the file is failed.
            if (FileSize > 0 && _request.Offset >= FileSize)
            {
                // Reads of an empty file take the empty transfer below instead.
                Cloud.FailTransfer(_request.Handle, _request.Offset, Math.Max(_request.Length, 1), CloudFileStatus.InvalidRequest);

                return new HydrationOutcome(0, CloudFileStatus.InvalidRequest);
            }

            Cloud.TransferData(_request.Handle, _plan.Start, []);

            return new HydrationOutcome(0, 0);
        }

        private async Task<HydrationOutcome> CoordinateAsync()
        {
            for (; ; )
            {
                if (_withdrawn.IsCancellationRequested)
                {
                    return Withdrawn();
                }

                // Pause forgiveness runs before anything is judged, so the time spent asleep does
                // not count as a stall.
                Woken();

                // Reap has to run before the checks below, because it sets _refused, the fatal
                // error and the backoff of every piece that ended.
                Reap();

                if (_refused)
                {
                    // The kernel took no more data, so what is left is withdrawn.
                    return Withdrawn();
                }

                var failure = Failure();

                if (failure is not null)
                {
                    return Fail(failure);
                }

                if (_waiting.Count == 0 && _running.Count == 0)
                {
                    return Complete();
                }

                Judge();

                StartWhatCan();

                KeepAlive();

                // The loop wakes on the tick, on any connection ending, or when the queued first
                // lane arrives, whichever comes first.
                var wake = new List<Task> { Task.Delay(_tuning.Tick, _time, _life.Token) };

                wake.AddRange(_running.Select(static r => r.Finished));

                var reaching = _firstLane;

                if (reaching is not null && !reaching.IsCompleted)
                {
                    wake.Add(reaching);
                }

                await Task.WhenAny(wake).ConfigureAwait(false);
            }
        }

        /// <summary>Forgives the evidence that was collected while this daemon was asleep, so a connection that has only been idle is not put down.</summary>
        private void Woken()
        {
            var now = _time.GetTimestamp();
            var gap = _time.GetElapsedTime(_lastTurn, now);

            _lastTurn = now;

            // At most three pauses are forgiven per fetch, so repeated long gaps cannot put off
            // giving up forever.
            if (gap < _tuning.PauseLongerThan || _pauses >= 3)
            {
                return;
            }

            _pauses++;

            Interlocked.Exchange(ref _quietSince, now);
            Interlocked.Exchange(ref _queuedFor, 0);

            // A wait for a lane starts over from now.
            if (_queuedSince != 0)
            {
                _queuedSince = now;
            }

            _unreachable = 0;

            // Connections in flight may have died during the sleep, so they are made anew.
            foreach (var request in _running)
            {
                // Marked as resumed, these restart without backoff and keep their lanes.
                request.Drop(resumed: true);
            }
        }

        /// <summary>Moves finished requests out of the lists and works out whether what was left of each still has to be fetched.</summary>
        private void Reap()
        {
            // The list is walked backwards so RemoveAt does not skip entries.
            for (var i = _running.Count - 1; i >= 0; i--)
            {
                var request = _running[i];

                if (!request.Finished.IsCompleted)
                {
                    continue;
                }

                _running.RemoveAt(i);

                if (request.Received >= _tuning.Measurable)
                {
                    _owner._paces.Observe(request.Id, request.Pace());
                }

                // A lane that stopped on its own, or that was put down after it had shown something, is kept for the next request.
                if ((request.Dropped && request.Error is null && !request.Refused && (request.Received > 0 || request.Resumed))
                    || (request.Error is null && !request.Dropped && !request.Refused && _running.Count == 0 && _waiting.Count > 0 && Keeps()))
                {
                    // The second case keeps a cleanly finished lane only when this file is the
                    // sole user with work waiting and Keeps allows it.
                    _spares.Add(request.Lane);
                }
                else
                {
                    request.Lane.Dispose();
                }

                if (request.Refused)
                {
                    // The kernel took no more data, so anything it owed is given up, already-handed-back data stays accounted.
                    if (request.Start < _plan.OwedEnd)
                    {
                        // A refusal that falls wholly past the owed end only loses the optional
                        // part. The rest of a refused piece is never queued again.
                        _refused = true;
                    }

                    continue;
                }

                var (from, to) = request.Left;

                if (from >= to)
                {
                    // Everything asked of this connection arrived, so the network is there.
                    _unreachable = 0;

                    continue;
                }

                if (request.Error is { } error)
                {
                    // Remembered for the report the kernel is given.
                    _lastError = error;

                    // A piece marked with int.MaxValue failures makes Failure end the fetch on the
                    // next turn.
                    if (!Passing(error))
                    {
                        // Retrying cannot get another answer out of a server that refused the range or holds less of the file than its metadata says.
                        _fatal ??= error;

                        if (error is AccountStateException { State: "grace_download_expired" })
                        {
                            // The account is definitively refused, so every other pass of this mount stops with this one.
                            _owner._suspension?.Refused();
                        }

                        _waiting.Add(new Waiting(from, to, int.MaxValue, 0));
                    }
                    else
                    {
                        if (Unreachable(error) && request.Received == 0)
                        {
                            // Nothing was there to answer at all, so this is the whole network being away rather than one connection being unlucky.
                            _lastUnreachable = _time.GetTimestamp();

                            // The offline span runs from the first to the latest failure in an
                            // unbroken row that failed to reach the server.
                            if (_unreachable++ == 0)
                            {
                                _unreachableSince = _lastUnreachable;
                            }
                        }
                        else
                        {
                            _unreachable = 0;
                        }

                        _retries++;

                        // A request that delivered something was waiting on the server rather than failing itself, so it starts over at once.
                        var failures = request.Received > 0 ? 1 : request.Failures + 1;

                        // A request that received data gets failure 1, which WaitAfter turns into
                        // no wait.
                        _waiting.Add(new Waiting(from, to, failures, _time.GetTimestamp() + Backoff(failures)));
                    }

                    continue;
                }

                if (request.Dropped && (request.Received > 0 || request.Resumed))
                {
                    // Put down after data came in, or after a pause, so it starts again at once.
                    _retries++;

                    // A resumed drop keeps its failure count. A drop after data resets it to zero.
                    _waiting.Add(new Waiting(from, to, request.Received > 0 ? 0 : request.Failures, 0));
                }
                else if (request.Dropped)
                {
                    // A connection that has stalled without delivering anything backs off.
                    _retries++;
                    // Each silent stall counts towards MaxFailures, like an error would.
                    var failures = request.Failures + 1;
                    _waiting.Add(new Waiting(from, to, failures, _time.GetTimestamp() + Backoff(failures)));
                }
                else
                {
                    // The stream ended without error, yet short of _end.
                    _lastError = new ContentChangedException("the server holds less of this file than its placeholder says");
                    _fatal ??= _lastError;
                    _waiting.Add(new Waiting(from, to, int.MaxValue, 0));
                }
            }

            // The lowest offset is always started first.
            _waiting.Sort((a, b) => a.From.CompareTo(b.From));
        }

        /// <summary>Says why the range cannot be finished, when it can no longer be.</summary>
        private Exception? Failure()
        {
            // A refusal the kernel acts on straight away cannot wait for the others to run out.
            if (_waiting.Any(static w => w.Failures == int.MaxValue))
            {
                // A fatal piece ends the fetch even while other connections are still delivering.
                return _fatal ?? _lastError ?? new IOException("the range could not be brought down");
            }

            if (_waiting.Count > 0 && _owner.DownloadsRefused)
            {
                return _fatal ?? Suspended();
            }

            // A piece has been tried as often as it is allowed to be.
            if (_waiting.Any(w => w.Failures >= _tuning.MaxFailures))
            {
                return _lastError ?? new IOException("the range failed too many times");
            }

            // The network being away is given up on once it has been away for a while and nothing has come down.
            if (_unreachable >= _tuning.Offline
                && _time.GetElapsedTime(_unreachableSince, _lastUnreachable) >= _tuning.OfflineSpan
                && DeliveredTotal() == 0)
            {
                // _done also holds what was on disk at the start, so when any of the range was
                // present this never fires and only the quiet limit applies.
                return _lastError;
            }

            // The most recent delivery is checked, not how long the current connection has been open.
            if (Quiet() >= _tuning.GiveUp)
            {
                return _lastError ?? new TimeoutException("nothing arrived for too long");
            }

            return null;
        }

        private TimeSpan Quiet()
        {
            var queued = Interlocked.Read(ref _queuedFor);
            var now = _time.GetTimestamp();
            // Time spent waiting for a lane in the shared queue does not count as silence. For
            // example, 40 s since the last delivery with 25 s of it queued counts as 15 s.
            var quiet = now - Interlocked.Read(ref _quietSince) - queued;

            if (_queuedSince != 0)
            {
                quiet -= now - _queuedSince;
            }

            return TimeSpan.FromSeconds(Math.Max(0, quiet) / (double)_time.TimestampFrequency);
        }

        private long DeliveredTotal()
        {
            lock (_gate)
            {
                return _done.Total;
            }
        }

        private double BestPace()
        {
            var best = _owner._paces.Best();

            foreach (var request in _running)
            {
                // A request that has only come down a few bytes says nothing about the speed of the line.
                if (request.Received >= _tuning.Measurable)
                {
                    var pace = request.Pace();

                    // Running requests are recorded too, so other fetches of this handler can
                    // compare against them.
                    _owner._paces.Observe(request.Id, pace);

                    best = Math.Max(best, pace);
                }
            }

            return best;
        }

        /// <summary>Cuts off requests that have stalled or are running markedly behind the rest, so their lanes can serve what is left.</summary>
        private void Judge()
        {
            var best = BestPace();

            foreach (var request in _running)
            {
                if (request.Stopping)
                {
                    continue;
                }

                request.Flush();

                if (request.FirstByte != 0)
                {
                    _unreachable = 0; // A connection that comes good again is the network there after all.
                }

                // LastByte starts at creation, so a connection that never answered is dropped
                // after Stall as well.
                if (Since(request.LastByte) >= _tuning.Stall)
                {
                    // When the download is limited, the slow part is this machine rather than this connection: nothing is gained by opening
                    // another one to the same limit.
                    if (!Limited || request.FirstByte == 0)
                    {
                        request.Drop();

                        continue;
                    }
                }

                // A connection running markedly behind the best one is put down, so its rest goes out again.
                if (_restarts < MaxRestarts
                    && request.FirstByte != 0
                    && !(Since(request.FirstByte) < _tuning.SlowGrace)
                    && !(request.Eta() < _tuning.SplitWorth)
                    && !Limited
                    && best > 0
                    && request.Pace() * _tuning.SlowFactor < best)
                {
                    // Restarts are bounded by MaxRestarts, which grows by one for each segment.
                    // Example: with a slow factor of 4 and a best pace of 8 MB/s, 1.5 MB/s is
                    // dropped and 2.5 MB/s is kept.
                    _restarts++;

                    request.Drop();
                }
            }

            Explore();
        }

        /// <summary>Now and then puts the slowest connection below the exploring pace down, in case a new one is faster.</summary>
        private void Explore()
        {
            // Explorations share the restart budget and are spaced by ExploreEvery. A non-positive
            // ExploreBelow turns them off.
            if (_tuning.ExploreBelow <= 0 || Limited || _explorations >= _tuning.MaxExplorations + _blocks / 8
                || _restarts >= MaxRestarts || (_lastExploration != 0 && Since(_lastExploration) < _tuning.ExploreEvery))
            {
                return;
            }

            var slowest = _running
                .Where(r => !r.Stopping && r.FirstByte != 0 && Since(r.FirstByte) >= _tuning.SlowGrace && r.Eta() >= _tuning.ExploreEta)
                .Select(r => (Request: r, Pace: r.Pace()))
                .Where(x => x.Pace < _tuning.ExploreBelow)
                .OrderBy(x => x.Pace)
                .Select(x => x.Request)
                .FirstOrDefault();

            if (slowest is null)
            {
                return;
            }

            _explorations++;

            _restarts++;

            _lastExploration = _time.GetTimestamp();

            slowest.Drop();
        }

        /// <summary>Whether what is still owed is no more than the smallest request waiting for a lane, so the lane may be kept.</summary>
        private bool Keeps()
        {
            // Without a queue the lane is always kept.
            if (Lanes.SmallestQueued is { } queued)
            {
                return Left() <= queued;
            }

            return true;
        }

        private long Left() => _waiting.Sum(w => w.To - w.From) + _running.Sum(r => r.Remaining);

        private int MaxRestarts => _tuning.MaxRestarts + _blocks;

        /// <summary>Opens connections for pieces that do not have one and cuts the piece with the longest wait down for a lane that has come idle.</summary>
        private void StartWhatCan()
        {
            var now = _time.GetTimestamp();

            // Connections being stopped do not count against the per-file limit, although their
            // lanes are only given back once they are reaped.
            while (_running.Count(r => !r.Stopping) < _tuning.LanesPerFile && !_owner.DownloadsRefused)
            {
                // Pieces still in backoff are skipped until their NotBefore passes.
                var available = _waiting.FindIndex(w => w.NotBefore <= now);

                if (available < 0)
                {
                    break;
                }

                var lane = TakeLane();

                if (lane is null)
                {
                    // No lane was taken from spares, so there is nothing to return.
                    return;
                }

                var waiting = _waiting[available];
                // Each connection runs at most to the next segment boundary. For example, with 8
                // MiB segments a piece of 3..20 MiB starts at 3..8 MiB and leaves 8..20 MiB
                // waiting.
                var end = Math.Min(waiting.To, NextBoundary(waiting.From));

                if (end < waiting.To)
                {
                    _waiting[available] = waiting with { From = end };
                }
                else
                {
                    _waiting.RemoveAt(available);
                }

                Start(waiting.From, end, waiting.Failures, lane);
            }

            // Splitting is only tried when nothing waits and a lane is free. Kept lanes that go
            // unused this turn are given back rather than held idle.
            if (_waiting.Count > 0 || _running.Count(r => !r.Stopping) >= _tuning.LanesPerFile || Limited || _owner.DownloadsRefused)
            {
                ReturnSpares();

                return;
            }

            // No more than one connection may wait for its first byte when choosing whom to split,
            // so silent connections are not stacked up.
            var waitingForAByte = _running.Count(r => !r.Stopping && r.FirstByte == 0);
            var victim = _running
                .Where(r => !r.Stopping && Since(r.StartedAt) >= _tuning.SplitAfter && r.Remaining >= 2 * _tuning.MinSplit)
                .Where(r => r.FirstByte != 0 || waitingForAByte < 2)
                .Select(r => (Request: r, Eta: r.Eta()))
                .Where(x => x.Eta >= _tuning.SplitWorth)
                .OrderByDescending(x => x.Eta)
                .Select(x => x.Request)
                .FirstOrDefault();

            if (victim is null)
            {
                ReturnSpares();

                return;
            }

            var extra = TakeExtra();

            if (extra is null)
            {
                ReturnSpares();

                return;
            }

            var pace = victim.Pace();
            var best = BestPace();
            // The slow request keeps a share in proportion to its pace. At 1 MB/s against a best
            // of 3 MB/s it keeps a quarter, so both parts end together if the new lane runs at the
            // best pace.
            var keep = best > pace && pace > 0 ? pace / (pace + best) : 0.5;

            if (victim.TrySplit(keep, _tuning.MinSplit) is { } handedOff)
            {
                Start(handedOff.Start, handedOff.End, 0, extra);
            }
            else
            {
                // The split was refused, so the extra lane goes back at once.
                extra.Dispose();
            }
        }

        /// <summary>Takes the lane kept over from the previous round before any new one is made.</summary>
        private HydrationLanes.Lane? TakeLane()
        {
            if (_spares.Count > 0)
            {
                var last = _spares[^1];

                _spares.RemoveAt(_spares.Count - 1);

                return last;
            }

            // Only the first lane of a fetch may queue. Further ones are taken only when free at
            // once.
            if (_running.Count > 0)
            {
                // Further connections to the same file are only taken when a lane is free at once.
                return Lanes.TryExtra();
            }

            // The first connection of a round needs a lane, so it may wait in the shared queue instead of being refused.
            _firstLane ??= Lanes.FirstAsync(_life.Token, Left());

            var now = _time.GetTimestamp();

            if (!_firstLane.IsCompleted)
            {
                // The wait for a lane is measured from here and left out of Quiet.
                _queuedSince = _queuedSince == 0 ? now : _queuedSince;

                return null;
            }

            if (_queuedSince != 0)
            {
                Interlocked.Add(ref _queuedFor, now - _queuedSince);

                _queuedSince = 0;
            }

            var reaching = _firstLane;

            _firstLane = null;

            // A queue that faulted or was cancelled yields no lane, and the next turn queues
            // again.
            return reaching.IsCompletedSuccessfully ? reaching.Result : null;
        }

        private HydrationLanes.Lane? TakeExtra()
        {
            if (_spares.Count > 0)
            {
                var last = _spares[^1];

                _spares.RemoveAt(_spares.Count - 1);

                return last;
            }

            return Lanes.TryExtra();
        }

        private void ReturnSpares()
        {
            foreach (var lane in _spares)
            {
                lane.Dispose();
            }

            _spares.Clear();
        }

        /// <summary>The next multiple of the segment size above <paramref name="offset"/>.</summary>
        private long NextBoundary(long offset) => offset - offset % _tuning.Segment + _tuning.Segment;

        private void Start(long from, long to, int failures, HydrationLanes.Lane lane)
        {
            // Ids come from a counter shared across the handler, so pace samples of different
            // fetches never overwrite each other.
            var request = new Request(this, Interlocked.Increment(ref _owner._lastRequest), from, to, failures, lane);

            _running.Add(request);

            request.Begin();
        }

        /// <summary>Reports progress again when nothing has been delivered or reported for a while.</summary>
        private void KeepAlive()
        {
            if (Since(Math.Max(Interlocked.Read(ref _lastDelivery), Interlocked.Read(ref _lastReport))) >= _tuning.KeepAlive)
            {
                Report(force: true);
            }
        }

        /// <summary>
        /// Notes a piece that has been handed to the kernel, both for the progress it reports and for not moving on while it is not there.
        /// </summary>
        private void Delivered(long offset, long count)
        {
            lock (_gate)
            {
                _done.Add(offset, offset + count);
            }

            var now = _time.GetTimestamp();

            Interlocked.Exchange(ref _quietSince, now);
            Interlocked.Exchange(ref _lastDelivery, now);
            // The silence clock starts over here, so the queue time already counted against it is
            // cleared with it.
            Interlocked.Exchange(ref _queuedFor, 0);

            if (_delivered is { } told)
            {
                Quietly(() => told(offset, count));
            }

            Report(force: false);
        }

        private void Report(bool force)
        {
            // Reports are serialised so the reported values never go out of order.
            using var scope = _reporting.EnterScope();

            long owed;

            lock (_gate)
            {
                owed = _plan.Length - _done.Within(_plan.Start, _plan.End);
            }

            // Once everything owed is in, only Complete reports.
            if (owed <= 0)
            {
                return;
            }

            var now = _time.GetTimestamp();

            if (!force && _time.GetElapsedTime(Interlocked.Read(ref _lastReport), now) < _tuning.ProgressEvery)
            {
                return;
            }

            // Completed is the file size minus what the plan still lacks, and it never goes below
            // the last report. For a 100 MiB file with an 8 MiB plan of which 2 MiB has arrived,
            // that is 94 MiB.
            var completed = Math.Max(FileSize - owed, Interlocked.Read(ref _reported));

            Interlocked.Exchange(ref _reported, completed);
            Interlocked.Exchange(ref _lastReport, now);

            Quietly(() => Cloud.ReportProgress(_request.Handle, FileSize, completed));
            if (_progress is { } progress)
            {
                Quietly(() => progress.Report(completed));
            }
        }

        private HydrationOutcome Complete()
        {
            if (_progress is { } progress)
            {
                using var scope = _reporting.EnterScope();

                Quietly(() => progress.Report(FileSize));
            }

            return Outcome(0);
        }


        private HydrationOutcome Outcome(int status) => new(DeliveredTotal(), status) { Retries = _retries, Elapsed = Since(_startedAt) };


        /// <summary>
        /// Names the bytes the cloud provider will get no answer for, for the kernel to hand to the read that is waiting on them,
        /// while the part of the range that has been delivered stays accounted here.
        /// </summary>
        private HydrationOutcome Withdrawn()
        {
            List<(long From, long To)> holes;

            lock (_gate)
            {
                holes = _done.Holes(_plan.Start, _plan.OwedEnd);
            }

            // Worked example: with 0..16 MiB owed and 0..4 and 8..12 MiB done, the unanswered span
            // runs from 4 MiB and is 12 MiB long, delivered bytes inside it included.
            if (holes.Count == 0)
            {
                return Outcome(0);
            }

            // Everything from the first gap on is named as unanswered.
            return Outcome(CloudFileStatus.RequestAborted) with { UnansweredOffset = holes[0].From, UnansweredLength = _plan.OwedEnd - holes[0].From };
        }

        private HydrationOutcome Fail(Exception error)
        {
            var status = CloudFileStatus.Of(error);

            List<(long From, long To)> holes;
            lock (_gate)
            {
                holes = _done.Holes(_plan.Start, _plan.OwedEnd);
            }

            // With every owed byte delivered, the fetch succeeds despite the error.
            if (holes.Count == 0)
            {
                return Outcome(0);
            }

            // Each gap is failed with the status of the error.
            foreach (var (from, to) in holes)
            {
                // Gaps past the owed end are not failed.
                Quietly(() => Cloud.FailTransfer(_request.Handle, from, to - from, status));
            }

            return Outcome(status);
        }


        /// <summary>The time to wait after <paramref name="failures"/> failures, with the jitter.</summary>
        private long Backoff(int failures)
        {
            var seconds = WaitAfter(failures, _tuning, Random.Shared.NextDouble()).TotalSeconds;

            // The wait is in timestamp ticks, to be added to GetTimestamp. One failure gives zero,
            // so the piece starts at once.
            return (long)(seconds * _time.TimestampFrequency);
        }


        /// <summary>The parts between <paramref name="from"/> and <paramref name="to"/> that the set covers.</summary>
        private static List<(long From, long To)> Covered(RangeSet set, long from, long to)
        {
            // The complement of the holes: 0..100 with holes 10..20 and 50..60 gives 0..10, 20..50
            // and 60..100.
            var pieces = new List<(long From, long To)>();
            var at = from;

            foreach (var (holeFrom, holeTo) in set.Holes(from, to))
            {
                if (holeFrom > at)
                {
                    pieces.Add((at, holeFrom));
                }

                at = holeTo;
            }

            if (at < to)
            {
                pieces.Add((at, to));
            }

            return pieces;
        }
    }
}
