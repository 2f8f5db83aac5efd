using System.Diagnostics;

namespace BrareRio.Core.Transfer;

/// <summary>The rate transfers are read under, and the time a number of bytes takes at it.</summary>
public static class UploadPace
{
    /// <summary>The settings' bounds, 64 to 1,000,000 KiB/s.</summary>
    private const long Least = 64 << 10, Most = 1_000_000L << 10;

    /// <summary>The rate assumed when no limit is set: 1 MiB/s.</summary>
    private const long Unlimited = 1 << 20;

    /// <summary>The limit in bytes per second, clamped to the settings' bounds; zero or less is no limit.</summary>
    public static long For(long bytesPerSecond) => bytesPerSecond > 0 ? Math.Clamp(bytesPerSecond, Least, Most) : Unlimited;

    /// <summary>Whole seconds <paramref name="bytes"/> take at <paramref name="rate"/>, rounded up.</summary>
    public static long Seconds(long bytes, long rate) => rate > 0 ? (bytes + rate - 1) / rate : 0;

    /// <summary>
    /// Waits until <paramref name="bytes"/> moved since <paramref name="started"/> (a Stopwatch
    /// timestamp) are within the limit; no wait without one.
    /// </summary>
    internal static Task HoldAsync(long bytes, long started, long bytesPerSecond, CancellationToken cancellationToken)
    {
        if (bytesPerSecond <= 0) return Task.CompletedTask;
        var due = TimeSpan.FromSeconds((double)bytes / For(bytesPerSecond)) - Stopwatch.GetElapsedTime(started);
        return due > TimeSpan.Zero ? Task.Delay(due, cancellationToken) : Task.CompletedTask;
    }
}
