using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrareRio.Core.Api;

namespace BrareRio.Linux.Engine.CloudFiles;

/// <summary>
/// Serves the OS's data requests off the calling thread. A request whose range an in-flight fetch of the same file
/// already covers rides on that fetch rather than reading again, and every request is answered exactly once: by its
/// bytes, by the carrier's, or by an error.
/// </summary>
public sealed class FetchDispatcher : IDisposable
{
    private readonly HydrationHandler _handler;
    private readonly ICloudFiles _cloud;
    /// <summary>
    /// Ids rise in enqueue order. TryRide and Before rely on that to prefer the earlier fetch.
    /// </summary>
    private long _lastId;
    private volatile bool _disposed;
    private readonly ConcurrentDictionary<long, Fetch> _inFlight = new();
    private readonly CancellationTokenSource _shutdown = new();
    /// <summary>
    /// This lock guards every fetch's Carrier, Riders and Delivered.
    /// </summary>
    private readonly Lock _riders = new();

    /// <summary>Creates the dispatcher over the two sides of the enclosure: what mounted files are served from, and the native layer's answers.</summary>
    /// <param name="handler">Serves the bytes; the dispatcher only calls it.</param>
    /// <param name="cloud">The OS side; <see cref="CloudFilesNative"/> under a mount, a test double in a test.</param>
    /// <exception cref="ArgumentNullException">Either side is missing.</exception>
    public FetchDispatcher(HydrationHandler handler, ICloudFiles cloud)
    {
        ArgumentNullException.ThrowIfNull(handler);
        ArgumentNullException.ThrowIfNull(cloud);
        _handler = handler;
        _cloud = cloud;
    }

    /// <summary>Requests currently in flight, riders and carriers alike.</summary>
    public int InFlight => _inFlight.Count;

    /// <summary>Requests currently riding on another fetch.</summary>
    internal int Riding
    {
        get
        {
            // Counting under the lock means no fetch is caught halfway through attaching or
            // detaching.
            lock (_riders)
                return _inFlight.Values.Count(fetch => fetch.Carrier is not null);
        }
    }

    /// <summary>
    /// Queues one data request to be served off the calling thread.
    /// </summary>
    /// <param name="request">What the OS is asking for.</param>
    /// <remarks>Once disposed, the request is answered at once with the provider gone.</remarks>
    public void Enqueue(HydrationRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);
        // The catch below covers a Dispose that lands after this check, once the shutdown source
        // is disposed.
        if (_disposed)
        {
            Answer(request, CloudFileStatus.ProviderTerminated);
            return;
        }

        CancellationTokenSource linked;
        try
        {
            linked = CancellationTokenSource.CreateLinkedTokenSource(_shutdown.Token);
        }
        catch (ObjectDisposedException)
        {
            Answer(request, CloudFileStatus.ProviderTerminated);
            return;
        }

        var fetch = new Fetch(Interlocked.Increment(ref _lastId), request, HydrationHandler.PlanFor(request), linked);
        // The fetch is registered before its task starts, so a Cancel, Release or DrainAsync
        // arriving first already sees it.
        _inFlight[fetch.Id] = fetch;

        // A fetch never runs on the caller's thread, because riding another and serving both wait on other work.
        _ = Task.Run(() => ServeAsync(fetch));
    }

    /// <summary>
    /// Removes an unanswered range from the fetch which would otherwise answer it, because the caller gave up on it.
    /// </summary>
    /// <param name="handle">Which connection and file the range belongs to.</param>
    /// <param name="offset">The first unanswered byte of the cancelled range.</param>
    /// <param name="length">The cancelled range's length in bytes; -1 is a cancellation to the end of the request.</param>
    /// <returns>False when nothing of that range was found, because it was answered already or no fetch wants it.</returns>
    public bool Cancel(TransferHandle handle, long offset, long length)
    {
        Fetch? best;
        lock (_riders)
        {
            // The OS names a range rather than the request it cancels, so the fetch whose unanswered bytes fit it
            // most closely is chosen, and a rider wins a tie over a fetch of its own.
            long score = long.MaxValue;
            best = null;
            foreach (var candidate in _inFlight.Values)
            {
                if (candidate.Withdrawn)
                    continue;
                var fit = candidate.Fit(handle, offset, length);
                if (fit is null)
                    continue;
                var excess = fit.Value;
                // A lower score is a tighter fit: fewer bytes of the cancelled range lie outside
                // what the fetch still owes.
                if (best is null || excess < score || (excess == score && Before(candidate, best)))
                    (best, score) = (candidate, excess);
            }

            // TryWithdraw is the one gate: it bars the fetch's ride test, its queued answering, and the answering of
            // its riders, so exactly one of the cancel answer and theirs happens. A fetch past that point answers its
            // own ranges, because ending a response the OS is being written to is not this method's business.
            if (best is null || !best.TryWithdraw())
                return false;
            // A rider has no read of its own, so detaching and finishing it is the whole
            // cancellation. Its carrier keeps serving.
            var carrier = best.Carrier;
            if (carrier is not null)
            {
                // The riders list is shared with the ride and dismount paths, so detaching holds the same lock.
                carrier.Riders.Remove(best);
                best.Carrier = null;
                // It leaves the queue before Finish, so InFlight and DrainAsync stop counting it.
                _inFlight.TryRemove(best.Id, out _);
                best.Finish();
                return true;
            }
        }

        // This runs outside the lock, since cancelling runs registered callbacks synchronously.
        // With terminated false, ServeAsync's catch stays silent.
        best.Cancel(terminated: false);
        return true;
    }

    /// <summary>
    /// Whether the candidate is a better fetch to cancel than the best found yet: a rider is preferred, since detaching
    /// it costs nothing, and among equals the earlier one.
    /// </summary>
    private static bool Before(Fetch candidate, Fetch best)
    {
        var candidateRides = candidate.Carrier is not null;
        var bestRides = best.Carrier is not null;
        // For example, rider 7 beats carrier 3, and carrier 3 beats carrier 5.
        return candidateRides == bestRides ? candidate.Id < best.Id : candidateRides;
    }

    /// <summary>Everything enqueued before now is answered, which is what dehydration waits for.</summary>
    /// <returns>Completion once no fetch begun before this call is outstanding.</returns>
    public Task DrainAsync() => Task.WhenAll(_inFlight.Values.Select(fetch => fetch.Completion).ToArray());

    /// <summary>
    /// Abandons every fetch of one connection and waits, up to a bound, for them to finish.
    /// </summary>
    public void Release(long connectionKey, TimeSpan? wait = null)
    {
        // Only fetches present now are cancelled and awaited. One enqueued meanwhile is not.
        Fetch[] owned = [.. _inFlight.Values.Where(fetch => fetch.Request.Handle.ConnectionKey == connectionKey)];
        foreach (var fetch in owned)
            fetch.Cancel(terminated: true);

        try
        {
            // The wait is bounded, five seconds by default. On timeout Release returns with
            // fetches still outstanding.
            Task.WhenAll(owned.Select(fetch => fetch.Completion)).Wait(wait ?? TimeSpan.FromSeconds(5));
        }
        catch (AggregateException)
        {
        }
    }

    /// <summary>Cancels every fetch, waits briefly for them to finish, and releases the shutdown source.</summary>
    public void Dispose()
    {
        if (_disposed)
            return;
        // This is set before cancelling, so a fetch woken by the cancellation sees Ending and
        // answers ProviderTerminated rather than staying silent.
        _disposed = true;
        _shutdown.Cancel();

        // A fetch running now still owes the OS an answer, so it is given a short while to give it.
        try
        {
            // The drain comes after the cancel, so it waits on fetches that are already unwinding.
            DrainAsync().Wait(TimeSpan.FromSeconds(5));
        }
        catch (AggregateException)
        {
        }
        // This is disposed last. Finish disposes each fetch's linked source, and Enqueue's catch
        // absorbs a later call.
        _shutdown.Dispose();
    }

    /// <summary>Rides on another fetch when one covers this request, and otherwise serves it through the handler.</summary>
    /// <param name="fetch">The fetch serving: everything it learns of its own transfer goes through this one place.</param>
    /// <returns>Nothing; every path ends with the request removed from the queue.</returns>
    private async Task ServeAsync(Fetch fetch)
    {
        // Prefer an available overlapping carrier over our own read.
        if (TryRide(fetch))
            return;

        var request = fetch.Request;
        HydrationOutcome? outcome = null;
        try
        {
            // Each chunk is recorded as it is delivered, so riders finish mid-read. Present is
            // null unless this fetch was dismounted from a carrier.
            outcome = await _handler.ServeAsync(request, (offset, count) => Delivered(fetch, offset, count),
                fetch.Present, fetch.Token).ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            // An abandoned fetch answers that the provider is gone; a cancelled one leaves the answer to whoever
            // cancelled it.
            if (Ending(fetch))
                Answer(request, CloudFileStatus.ProviderTerminated);
            else if (!fetch.Token.IsCancellationRequested)
                Answer(request, CloudFileStatus.Of(exception));
        }
        finally
        {
            // What an abandoned fetch left unanswered is answered here, since nothing else will.
            if (outcome is { UnansweredLength: > 0 } incomplete && Ending(fetch))
                Answer(request.Handle, incomplete.UnansweredOffset, incomplete.UnansweredLength,
                    CloudFileStatus.ProviderTerminated);
            // Dismount runs before Finish, so the carrier never reports completion while riders
            // still point at it.
            _inFlight.TryRemove(fetch.Id, out _);
            Dismount(fetch);
            fetch.Finish();
        }
    }

    /// <summary>
    /// Attaches to a fetch which covers this one, so N ranges cost one read rather than N; false means
    /// this fetch does its own, and, once that finds it serving, is itself available to be ridden.
    /// </summary>
    private bool TryRide(Fetch fetch)
    {
        lock (_riders)
        {
            // Returning before Serving is set means a cancelled fetch is never chosen as a
            // carrier.
            if (fetch.Token.IsCancellationRequested)
                return false;
            // A carrier must already serve, must not ride itself (so riding never chains), and
            // must cover [Start, OwedEnd). For example, a carrier planning 0..1000 takes a rider
            // owing 200..300, but not one owing 900..1100.
            var carrier = _inFlight.Values
                .Where(other => other.Id != fetch.Id
                                && other.Carrier is null
                                && other.Serving
                                && !other.Withdrawn
                                && !other.Token.IsCancellationRequested
                                && other.SameFile(fetch.Request.Handle)
                                && other.Plan.Start <= fetch.Plan.Start
                                && other.Plan.End >= fetch.Plan.OwedEnd)
                .OrderBy(other => other.Id)
                .FirstOrDefault();
            if (carrier is null)
            {
                // This is set under the lock, so the next fetch's ride test sees it.
                fetch.Serving = true;
                return false;
            }

            fetch.Carrier = carrier;
            carrier.Riders.Add(fetch);
            // Bytes already delivered finish the rider at once rather than at the next delivery.
            if (carrier.Delivered.Covers(fetch.Plan.Start, fetch.Plan.OwedEnd))
                Arrived(fetch);
            return true;
        }
    }

    /// <summary>
    /// Records served bytes on the holder and finishes every rider the bytes completed the range of, under the same lock
    /// the dismount takes, so a rider cannot be finished once here and again out of the snapshot the dismount copies.
    /// </summary>
    private void Delivered(Fetch carrier, long offset, long count)
    {
        lock (_riders)
        {
            carrier.Delivered.Add(offset, offset + count);
            // The array copy is needed because Arrived removes riders from the list inside this
            // loop.
            foreach (var rider in carrier.Riders.ToArray())
                if (carrier.Delivered.Covers(rider.Plan.Start, rider.Plan.OwedEnd))
                    Arrived(rider);
        }
    }

    /// <summary>
    /// Hands a finished fetch's riders on: an abandoned rider is answered with the provider gone, a withdrawn one is
    /// finished, and every other one is served on its own from what the carrier delivered.
    /// </summary>
    private void Dismount(Fetch carrier)
    {
        Fetch[] riders;
        lock (_riders)
        {
            // The riders are taken off the carrier under the lock, so none of them can also be finished by a
            // delivery arriving meanwhile.
            riders = carrier.Riders.ToArray();
            carrier.Riders.Clear();

            // Each rider keeps its own copy of what the carrier had delivered.
            foreach (var rider in riders)
            {
                rider.Carrier = null;
                // Present is a separate copy. Delivered also takes the carrier's bytes, because
                // once Carrier is cleared OwedFrom reads the rider's own set.
                rider.Present = carrier.Delivered.Copy();
                rider.Delivered.AddAll(carrier.Delivered);
            }
        }

        // Answers and restarts run outside the lock, and AnswerRider takes it itself.
        foreach (var rider in riders)
            if (Ending(carrier) || _disposed || rider.Terminated)
            {
                // Losing TryWithdraw means Cancel already claimed this rider, so it is only
                // removed and finished, with no second answer.
                if (rider.TryWithdraw())
                    AnswerRider(rider, CloudFileStatus.ProviderTerminated, carrier);
                else
                {
                    _inFlight.TryRemove(rider.Id, out _);
                    rider.Finish();
                }
            }
            else if (rider.Withdrawn)
            {
                _inFlight.TryRemove(rider.Id, out _);
                rider.Finish();
            }
            else
                // The rest is served as the rider's own request, starting from what the carrier delivered.
                _ = Task.Run(() => ServeAsync(rider));
    }

    private void Arrived(Fetch rider)
    {
        // Always called with the lock held. The carrier's bytes answered the rider, so nothing is
        // failed.
        rider.Carrier?.Riders.Remove(rider);
        rider.Carrier = null;
        _inFlight.TryRemove(rider.Id, out _);
        rider.Finish();
    }

    /// <summary>
    /// Answers, with the given status, each range of the rider the carrier did not deliver, and finishes the rider.
    /// </summary>
    private void AnswerRider(Fetch rider, int status, Fetch? carrier = null)
    {
        List<(long Start, long End)> holes;
        lock (_riders)
        {
            // Dismount passes the carrier because it has already cleared Carrier. With no carrier
            // at all, the whole owed range is one hole.
            var source = carrier ?? rider.Carrier;
            holes = source is null
                ? [(rider.Plan.Start, rider.Plan.OwedEnd)]
                : source.Delivered.Holes(rider.Plan.Start, rider.Plan.OwedEnd);

            // Detaching holds the same lock the dismount takes, so one of the two always sees the rider removed.
            rider.Carrier?.Riders.Remove(rider);
            rider.Carrier = null;
        }

        // Answers go out after the lock is released, since each calls the native layer.
        foreach (var (start, end) in holes)
            Answer(rider.Request.Handle, start, end - start, status);
        _inFlight.TryRemove(rider.Id, out _);
        rider.Finish();
    }

    /// <summary>True once this fetch was abandoned or the dispatcher disposed.</summary>
    private bool Ending(Fetch fetch) => _disposed || fetch.Terminated;

    private void Answer(HydrationRequest request, int status) =>
        // A zero-byte request still needs its one answer.
        Answer(request.Handle, request.Offset, Math.Max(request.Length, 1), status);

    private void Answer(TransferHandle handle, long offset, long length, int status)
    {
        // An empty range is skipped.
        if (length <= 0)
            return;
        try
        {
            // Under a mount, CloudFilesNative throws PlatformNotSupportedException here, and the
            // catch absorbs it like any other failure.
            _cloud.FailTransfer(handle, offset, length, status);
        }
        catch (Exception exception) when (exception is not OutOfMemoryException)
        {
            // The connection the request belonged to is already gone: there is nobody left to tell.
        }
    }

    /// <summary>Everything one request needs tied to it in one place: the fetch that serves it, and the one it rides.</summary>
    private sealed class Fetch(long id, HydrationRequest request, HydrationPlan plan, CancellationTokenSource cancellation)
    {
        /// <summary>
        /// Finish can run under the dispatcher's lock (from Arrived), so waiters must not resume
        /// inline on that thread.
        /// </summary>
        private readonly TaskCompletionSource _completion = new(TaskCreationOptions.RunContinuationsAsynchronously);
        /// <summary>
        /// Set by Release's thread and read by the serving thread.
        /// </summary>
        private volatile bool _terminated;
        /// <summary>
        /// The flags are ints so that Interlocked can flip them exactly once.
        /// </summary>
        private int _withdrawn;
        private int _finished;

        public long Id { get; } = id;

        public HydrationRequest Request { get; } = request;

        public HydrationPlan Plan { get; } = plan;

        public CancellationToken Token => cancellation.Token;

        public Task Completion => _completion.Task;

        /// <summary>True once this request does its own read work rather than riding on another.</summary>
        public bool Serving { get; set; }

        /// <summary>Set under the dispatcher's lock, which every carrier read of it is under as well.</summary>
        public Fetch? Carrier { get; set; }

        public List<Fetch> Riders { get; } = [];

        public RangeSet Delivered { get; } = new();

        /// <summary>
        /// What the carrier had delivered when this rider was dismounted, so serving it on its own does not fetch
        /// those bytes again. Absent for a fetch that never rode.
        /// </summary>
        public RangeSet? Present { get; set; }

        /// <summary>
        /// True once the dispatcher abandoned this work.
        /// </summary>
        public bool Terminated => _terminated;

        public bool Withdrawn => Volatile.Read(ref _withdrawn) != 0;

        /// <summary>Claims the right to answer this request for the canceller; false if another path got there first.</summary>
        public bool TryWithdraw() => Interlocked.CompareExchange(ref _withdrawn, 1, 0) == 0;

        /// <summary>One past the last byte the OS is owed. A zero-byte request still has its one byte of answer.</summary>
        public long RequiredEnd => request.Offset + Math.Max(request.Length, 1);

        /// <summary>Whether the request names the same open file on the same connection.</summary>
        public bool SameFile(TransferHandle handle) =>
            request.Handle.ConnectionKey == handle.ConnectionKey && request.Handle.TransferKey == handle.TransferKey;

        /// <summary>
        /// How closely a cancelled range fits what this request still owes, or <see langword="null"/> when the range
        /// does not cover it.
        /// </summary>
        /// <param name="handle">Which connection and file the range belongs to.</param>
        /// <param name="offset">The range's first byte.</param>
        /// <param name="length">The range's length in bytes; -1 runs to the end of the request.</param>
        /// <returns>The bytes of the range beyond what is still owed, for comparing two candidates.</returns>
        public long? Fit(TransferHandle handle, long offset, long length)
        {
            // A length of zero or below, other than -1, names no range.
            if (!SameFile(handle) || (length <= 0 && length != -1))
                return null;
            var owedFrom = OwedFrom();
            var required = RequiredEnd;
            // Nothing is still owed, or the range starts after the first owed byte and so leaves
            // part of it uncovered.
            if (owedFrom >= required || offset > owedFrom)
                return null;

            if (length == -1)
                return owedFrom - offset;
            // Take request 0..100 with 0..40 delivered. Cancelling (40, 60) scores 0, (0, 100)
            // scores 40, and (40, 50) gives null because it stops 10 short.
            var past = required - offset;
            return past > length ? null : owedFrom - offset + (length - past);
        }

        /// <summary>The first owed byte of the request that has not been delivered yet.</summary>
        private long OwedFrom()
        {
            // A rider's own set fills only at dismount, so while it rides its owed bytes are
            // measured on the carrier's deliveries.
            var set = Carrier?.Delivered ?? Delivered;
            var holes = set.Holes(request.Offset, RequiredEnd);
            // With no holes this returns RequiredEnd, which Fit treats as nothing owed.
            return holes.Count == 0 ? RequiredEnd : holes[0].Start;
        }

        /// <summary>Cancels the work, recording first whether it is cancelled because it was abandoned.</summary>
        /// <param name="terminated">Whether this cancellation is an abandonment.</param>
        /// <remarks>Infallible: cancelling an already disposed source is ignored.</remarks>
        public void Cancel(bool terminated)
        {
            // Terminated is recorded before cancelling, so the serving path woken by the
            // cancellation already sees the abandonment.
            if (terminated)
                _terminated = true;
            try
            {
                cancellation.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>Settles the completion a waiter may be parked on and releases the source once nothing can cancel it again.</summary>
        /// <remarks>Infallible and idempotent: the queue removal and a disposal can both reach it, in either order.</remarks>
        public void Finish()
        {
            // Only the first call does anything. Later calls return at once.
            if (Interlocked.Exchange(ref _finished, 1) == 1)
                return;
            _completion.TrySetResult();
            // The source is disposed only after the completion is set. A later Cancel absorbs the
            // ObjectDisposedException.
            cancellation.Dispose();
        }
    }
}
