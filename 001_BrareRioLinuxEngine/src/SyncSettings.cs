/*
 * Carries the engine's settings as an immutable record; Issuer and Drive must be given in the
 * object initializer, and every other setting is optional.
 */
namespace BrareRio.Linux.Engine;

public sealed record SyncSettings
{
    public required Uri Issuer { get; init; }
    public required Uri Drive { get; init; }
    /// <summary>
    /// Read from Environment.MachineName when each instance is created, unless the initializer sets
    /// a name.
    /// </summary>
    public string DeviceName { get; init; } = Environment.MachineName;
    public string? RootFolder { get; init; }
    public string? SettingsFile { get; init; }
    public string? StateFolder { get; init; }
    public ISessionSource? Sessions { get; init; }
    public Func<int, TimeSpan>? RetryAfter { get; init; }
    public string? SignInFolder { get; init; }
    public TimeSpan? AccountHeldEvery { get; init; }
    /// <summary>
    /// Defaults to true, so it stays on unless the initializer sets it to false.
    /// </summary>
    public bool CloudFiles { get; init; } = true;
    public bool GuidedFirstRun { get; init; }
    public TimeSpan? FeedEvery { get; init; }
    public Func<OtherFamily>? FindOtherFamily { get; init; }
}
