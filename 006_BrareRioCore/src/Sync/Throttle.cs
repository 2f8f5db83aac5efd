using System.Diagnostics;

namespace BrareRio.Core.Sync;

/// <summary>
/// The speed limit of one direction, from the settings: transfers ask it before each slice and
/// are held back so that, over time, no more than <see cref="BytesPerSecond"/> passes.
/// </summary>
public sealed class Throttle
{
    private readonly Lock _gate = new();
    private long _rate;
    /// <summary>The timestamp from which the next slice may pass.</summary>
    private long _next;

    /// <summary>The limit; zero or less is no limit.</summary>
    public long BytesPerSecond
    {
        get => Interlocked.Read(ref _rate);
        set => Interlocked.Exchange(ref _rate, value);
    }

    /// <summary>Waits until <paramref name="bytes"/> may pass under the limit.</summary>
    public Task WaitAsync(long bytes, CancellationToken cancellationToken = default)
    {
        var rate = BytesPerSecond;
        if (rate <= 0 || bytes <= 0) return Task.CompletedTask;
        TimeSpan wait;
        lock (_gate)
        {
            var now = Stopwatch.GetTimestamp();
            // Time not used while idle is not saved up for a burst later.
            var start = Math.Max(_next, now);
            _next = start + (long)((double)bytes * Stopwatch.Frequency / rate);
            wait = Stopwatch.GetElapsedTime(now, start);
        }
        return wait > TimeSpan.Zero ? Task.Delay(wait, cancellationToken) : Task.CompletedTask;
    }
}
