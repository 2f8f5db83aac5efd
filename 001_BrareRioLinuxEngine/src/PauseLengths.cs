namespace BrareRio.Linux.Engine;

/// <summary>
/// How long the pause options last, worked out once so the buttons advertise the same
/// lengths as the requests the window sends.
/// </summary>
public static class PauseLengths
{
    /// <summary>"One hour" promises one hour.</summary>
    public static readonly TimeSpan Hour = TimeSpan.FromHours(1);

    public static readonly TimeSpan Shortest = TimeSpan.FromMinutes(15);
    public static readonly TimeSpan Longest = TimeSpan.FromHours(24);

    /// <summary>
    /// "Until tomorrow" is 08:00 the following day in the given zone, kept between
    /// <see cref="Shortest"/> and <see cref="Longest"/> from now.
    /// </summary>
    /// <remarks>
    /// The clock and the zone are parameters, so what "now" and "tomorrow" mean does not
    /// depend on the machine a test runs on.
    /// </remarks>
    public static DateTimeOffset UntilTomorrowMorning(DateTimeOffset now, TimeZoneInfo zone)
    {
        ArgumentNullException.ThrowIfNull(zone);

        DateTimeOffset local = TimeZoneInfo.ConvertTime(now, zone);
        // The date is taken in the zone, not UTC. At 22:00 local, the morning is 10 hours away. At
        // 07:50 it is the next day's 08:00, 24h10m away.
        DateTime morning = new DateTime(local.Year, local.Month, local.Day, 8, 0, 0, DateTimeKind.Unspecified).AddDays(1);
        TimeSpan stated = new DateTimeOffset(TimeZoneInfo.ConvertTimeToUtc(morning, zone), TimeSpan.Zero) - now;
        // The clamp turns that 24h10m into 24 hours.
        return now + (stated < Shortest ? Shortest : stated > Longest ? Longest : stated);
    }
}
