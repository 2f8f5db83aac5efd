using System.Collections.Concurrent;
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

/// <summary>
///     The maintenance banner, kept visibly current.
///     <para>
///         The client reads the one current maintenance advisory the server computes,
///         with a plain anonymous HTTPS GET: no account, no token and no query.
///     </para>
///     <para>
///         Freshness is <b>a periodic poll plus a read on event</b>: <see cref="Every" />
///         polls by default, and <see cref="Nudge" /> reads once more on a network
///         restore, so a parked tray catches up without waiting for the next tick.
///     </para>
///     <para>
///         A locale is never sent, and nothing here follows a link the feed offers:
///         the page to open comes from the reading's <c>page_url</c>.
///     </para>
/// </summary>
/// <remarks>
///     Only one read is ever in flight: the periodic poll, the wake and a manual
///     refresh share the same guard, and a read that loses the race is skipped.
/// </remarks>
public sealed class ServiceStatusWatcher : IDisposable
{
    /// <summary>The one advisory route.</summary>
    public const string Route = "/api/public/v1/status";

    /// <summary>
    ///     The wall-clock catch-up between wakes.
    /// </summary>
    public static readonly TimeSpan Every = TimeSpan.FromSeconds(60);

    /// <summary>The largest status document accepted, in bytes.</summary>
    private const int Cap = 16384;

    /// <summary>
    /// Route begins with a slash, so it replaces any path already on the drive address rather than
    /// being appended to it.
    /// </summary>
    private readonly Uri _address;
    private readonly HttpClient _http;
    private readonly bool _ownsHttp;
    private readonly bool _development;
    private readonly TimeSpan _every;
    private readonly CancellationTokenSource _life = new();
    /// <summary>
    /// Holds at most one pending wake, so any number of nudges between two reads collapse into one
    /// extra read.
    /// </summary>
    private readonly SemaphoreSlim _wake = new(0, 1);
    private readonly Lock _gate = new();

    private SystemConditions? _network;
    private Task? _loop;
    private string? _etag;
    private PublicServiceStatus? _current;
    /// <summary>
    /// Serialized form of the last adopted reading. It starts as "null", which no real reading
    /// serializes to, so the first valid reading always counts as a change.
    /// </summary>
    private string _shape = "null";
    private int _reading;
    private bool _failing;
    private bool _disposed;
    private long _readAt = long.MinValue;

    /// <summary>The floor between two wake-driven reads.</summary>
    /// <remarks>
    ///     A burst of wakes would otherwise mean a burst of requests. Five seconds is
    ///     invisible to a banner, and the read already in flight is never cut off.
    /// </remarks>
    internal TimeSpan Calm { get; init; } = TimeSpan.FromSeconds(5);

    /// <summary>
    /// A borrowed HttpClient is left for its owner to dispose. The every argument replaces the
    /// default poll period.
    /// </summary>
    public ServiceStatusWatcher(Uri drive, bool development,
        HttpClient? http = null, TimeSpan? every = null)
    {
        ArgumentNullException.ThrowIfNull(drive);
        _address = new Uri(drive, Route);
        _development = development;
        _every = every ?? Every;
        _ownsHttp = http is null;
        // A client of its own unless one is handed in; it is disposed with the watcher.
        _http = http ?? ClientHttp.Create(timeout: TimeSpan.FromSeconds(15));
    }

    /// <summary>The advisory to show, or null.</summary>
    public PublicServiceStatus? Current
    {
        get { lock (_gate) return _current; }
    }

    /// <summary>
    ///     Where the banner's details open, from the current reading's <c>page_url</c>.
    /// </summary>
    public Uri? PageAddress
    {
        get
        {
            return PublicServiceStatus.PageAddress(Current?.PageUrl, _development);
        }
    }

    /// <summary>A reading changed what should be shown. Never fires for an identical one.</summary>
    public event EventHandler? Changed;

    public void Start()
    {
        lock (_gate)
        {
            if (_disposed || _loop is not null) return;
            // The loop is created under the gate, so Start only ever runs one loop and does
            // nothing after Dispose.
            _loop = Task.Run(() => RunAsync(_life.Token));
        }

        var watcher = new SystemConditions();
        watcher.Changed += (_, _) =>
        {
            // Re-read only once the network is back; offline proves nothing about the origin.
            if (!SystemConditions.Read().Offline) Nudge();
        };
        _network = watcher;
    }

    /// <summary>
    ///     Re-read now because the process probably missed state — a network
    ///     restore, for instance.
    /// </summary>
    public void Nudge()
    {
        // Disposing releases nothing this can still violate: the loop dies with it.
        try
        {
            // Another thread can release between the count check and Release. The
            // SemaphoreFullException catch absorbs that lost race.
            if (!_disposed && _wake.CurrentCount == 0) _wake.Release();
        }
        catch (Exception error) when (error is SemaphoreFullException or ObjectDisposedException)
        {
        }
    }

    /// <summary>
    ///     Read the advisory once. Only one read is ever in flight: a caller
    ///     that raced the poll skips rather than queueing a second origin request.
    /// </summary>
    public async Task<bool> ReadAsync(CancellationToken cancellationToken = default)
    {
        // A second caller returns false at once without touching the network or the failure state.
        if (Interlocked.Exchange(ref _reading, 1) == 1) return false;
        try
        {
            // Stamped when the request starts, so Calm is measured from the start of the last
            // read, not its end.
            Interlocked.Exchange(ref _readAt, Environment.TickCount64);
            using var request = new HttpRequestMessage(HttpMethod.Get, _address);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // The validator of the last reading: a 304 means this reading stands.
            if (Volatile.Read(ref _etag) is { } kept
                && EntityTagHeaderValue.TryParse(kept, out var tag))
                request.Headers.IfNoneMatch.Add(tag);
            // Headers only. The body is then read through BodyAsync so its size cap applies.
            using var answer = await _http.SendAsync(
                    request, HttpCompletionOption.ResponseHeadersRead, cancellationToken)
                .ConfigureAwait(false);
            // A 304 ends a failure run but changes nothing, so it returns false and Changed does
            // not fire.
            if (answer.StatusCode == HttpStatusCode.NotModified)
            {
                Recovered();
                return false;
            }
            // Any other status, including other 2xx codes, is a failure and leaves the current
            // reading in place.
            if (answer.StatusCode is not HttpStatusCode.OK)
            {
                Failed($"http {(int)answer.StatusCode}");
                return false;
            }
            var body = await BodyAsync(answer, cancellationToken).ConfigureAwait(false);
            var status = body is null
                ? null
                : PublicServiceStatus.Parse(body, _development);
            if (status is null)
            {
                // Fail open: a refused document keeps what was showing.
                Failed("réponse refusée");
                return false;
            }
            // The validator is stored only for a reading that parsed. A response without an ETag
            // clears it, so the next request goes out unconditional.
            Volatile.Write(ref _etag, answer.Headers.ETag?.ToString());
            Recovered();
            return Keep(status);
        }
        catch (Exception error) when (error is not OutOfMemoryException)
        {
            // A cancelled read is not a failure and is not logged.
            if (!cancellationToken.IsCancellationRequested) Failed(error.GetType().Name);
            return false;
        }
        finally
        {
            // Cleared even when the read throws, so a failure never blocks later reads.
            Interlocked.Exchange(ref _reading, 0);
        }
    }

    public void Dispose()
    {
        Task? loop;
        lock (_gate)
        {
            if (_disposed) return;
            _disposed = true;
            loop = _loop;
        }
        _network?.Dispose();
        _life.Cancel();
        try
        {
            // Waits at most one second for the loop to wind down after cancellation.
            loop?.Wait(TimeSpan.FromSeconds(1));
        }
        catch (AggregateException)
        {
            // a dying process must not wait out a read
        }
        // Disposing an owned client also aborts any request still pending on it.
        if (_ownsHttp) _http.Dispose();
        // Only release what cannot still be read: a loop that outlived the grace
        // keeps its token and its wake. The abandoned task still ends with the process.
        if (loop is null || loop.IsCompleted) { _life.Dispose(); _wake.Dispose(); }
    }

    private async Task RunAsync(CancellationToken stop)
    {
        while (!stop.IsCancellationRequested)
        {
            // Reads first, then waits. WaitAsync returns false when the period elapses and true on
            // a wake.
            await ReadAsync(stop).ConfigureAwait(false);
            try
            {
                // If a read started 2 s ago and Calm is 5 s, the wake waits the remaining 3 s
                // before reading.
                if (await _wake.WaitAsync(_every, stop).ConfigureAwait(false))
                {
                    // A wake reads again, but never sooner than Calm after the last read.
                    var since = TimeSpan.FromMilliseconds(Environment.TickCount64 - Interlocked.Read(ref _readAt));
                    if (since < Calm)
                        await Task.Delay(Calm - since, stop).ConfigureAwait(false);
                }
            }
            catch (Exception error) when (error is OperationCanceledException or ObjectDisposedException)
            {
                break;
            }
        }
    }

    /// <summary>One bounded body read; null past the cap.</summary>
    private static async Task<byte[]?> BodyAsync(HttpResponseMessage answer, CancellationToken cancellationToken)
    {
        // A missing Content-Length compares false here. The body is then bounded only by the read
        // loop below.
        if (answer.Content.Headers.ContentLength > Cap) return null;
        // One byte past the cap: filling all 16385 bytes is how an oversized body is detected
        // without reading the rest.
        var limit = Cap + 1;
        var buffer = new byte[limit];
        var filled = 0;
        await using var body = await answer.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        while (filled < limit)
        {
            var took = await body.ReadAsync(buffer.AsMemory(filled), cancellationToken).ConfigureAwait(false);
            if (took <= 0) break;
            filled += took;
        }
        return filled > Cap ? null : buffer[..filled];
    }

    /// <summary>Adopt a valid reading; returns whether it changed what shows.</summary>
    private bool Keep(PublicServiceStatus status)
    {
        // Readings are compared by their serialized form, so an equal reading in a new object does
        // not count as a change.
        var shape = JsonSerializer.Serialize(status, ServiceStatusJson.Default.PublicServiceStatus);
        lock (_gate)
        {
            // After Dispose nothing is adopted and Changed no longer fires.
            if (_disposed || string.Equals(shape, _shape, StringComparison.Ordinal)) return false;
            _current = status;
            _shape = shape;
        }
        Journal.Note("état des services", status.Banner is not null
            ? $"{status.Banner.Level} {status.Banner.Phase}"
            : "rien à signaler");
        try
        {
            // Raised after the gate is released, on the thread that did the read.
            Changed?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception error) when (error is not OutOfMemoryException)
        {
            // A throwing handler must never kill the poll loop.
            Journal.Note("état des services", error.GetType().Name);
        }
        return true;
    }

    /// <summary>Remember the first failure of a run; later ones are routine and stay quiet.</summary>
    private void Failed(string why)
    {
        // Only the first failure after a success is logged. Recovered re-arms the next log entry.
        if (_failing) return;
        _failing = true;
        Journal.Note("état des services", why);
    }

    private void Recovered()
    {
        _failing = false;
    }
}
