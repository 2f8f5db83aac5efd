/*
 * Bundles default settings into an immutable record; callers read the shared Default instance or
 * derive variants with a with-expression, which copies it and leaves Default unchanged.
 */
using System;

namespace BrareRio.Linux.Engine.CloudFiles;

/// <summary>
/// As a record, two instances compare equal when every property matches.
/// </summary>
public sealed record HydrationTuning
{
    /// <summary>
    /// Built once from the initializers below; init-only properties keep it fixed after
    /// construction.
    /// </summary>
    public static HydrationTuning Default { get; } = new();

    /// <summary>
    /// 1 &lt;&lt; 20 evaluates to 1,048,576.
    /// </summary>
    public int Chunk { get; init; } = 1 << 20;
    /// <summary>
    /// The L suffix makes the shift 64-bit: 4L &lt;&lt; 20 is 4,194,304.
    /// </summary>
    public long Segment { get; init; } = 4L << 20;
    public int LanesPerFile { get; init; } = 4;
    public int Lanes { get; init; } = 8;
    /// <summary>
    /// 128 * 1024 is computed as int, 131,072, then widened to long.
    /// </summary>
    public long MinSplit { get; init; } = 128 * 1024;
    public TimeSpan SplitAfter { get; init; } = TimeSpan.FromMilliseconds(500);
    public TimeSpan SplitWorth { get; init; } = TimeSpan.FromMilliseconds(1500);
    public TimeSpan Stall { get; init; } = TimeSpan.FromSeconds(8);
    public TimeSpan SlowGrace { get; init; } = TimeSpan.FromSeconds(1);
    public double SlowFactor { get; init; } = 8;
    /// <summary>
    /// The 1024.0 literal makes the product a double, 524,288.0.
    /// </summary>
    public double ExploreBelow { get; init; } = 512 * 1024.0;
    public TimeSpan ExploreEvery { get; init; } = TimeSpan.FromMilliseconds(1500);
    public int MaxExplorations { get; init; } = 6;
    public TimeSpan ExploreEta { get; init; } = TimeSpan.FromSeconds(3);
    public long Measurable { get; init; } = 128 * 1024;
    public TimeSpan PaceMemory { get; init; } = TimeSpan.FromSeconds(30);

    public int MaxRestarts { get; init; } = 12;
    public int MaxFailures { get; init; } = 20;
    public TimeSpan BackoffStart { get; init; } = TimeSpan.FromMilliseconds(500);
    public TimeSpan BackoffCap { get; init; } = TimeSpan.FromSeconds(5);

    public int Offline { get; init; } = 3;
    public TimeSpan OfflineSpan { get; init; } = TimeSpan.FromSeconds(1);
    public TimeSpan GiveUp { get; init; } = TimeSpan.FromSeconds(60);

    public TimeSpan KeepAlive { get; init; } = TimeSpan.FromSeconds(5);
    public TimeSpan PauseLongerThan { get; init; } = TimeSpan.FromSeconds(30);
    public TimeSpan Tick { get; init; } = TimeSpan.FromMilliseconds(250);
    public TimeSpan HoldAtMost { get; init; } = TimeSpan.FromMilliseconds(200);
    public TimeSpan ProgressEvery { get; init; } = TimeSpan.FromMilliseconds(250);
}
