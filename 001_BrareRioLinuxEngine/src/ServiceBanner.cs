using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace BrareRio.Linux.Engine;

/// <summary>
/// A status notice about an incident or a maintenance, covering all services or named ones.
/// Validation rejects the whole banner so nothing half-valid is accepted.
/// </summary>
public sealed partial record ServiceBanner
{
    public const string All = "all";

    private static readonly string[] Order = ["account", "drive", "office", "desktop", "shares", "billing", "mail"];

    /// <summary>
    /// Read-only view, so callers cannot reorder the array that fixes the canonical service order.
    /// </summary>
    public static IReadOnlyList<string> Catalog { get; } = System.Array.AsReadOnly(Order);

    public static IReadOnlyList<string> Levels { get; } = ["notice", "degraded", "partial_outage", "major_outage", "maintenance"];

    private static readonly string[] IncidentPhases = ["ongoing", "resolved"];

    private static readonly string[] MaintenancePhases = ["planned", "in_progress", "completed"];

    [JsonPropertyName("id")]
    public string Id { get; init; } = string.Empty;

    [JsonPropertyName("kind")]
    public string Kind { get; init; } = string.Empty;

    [JsonPropertyName("level")]
    public string Level { get; init; } = string.Empty;

    [JsonPropertyName("phase")]
    public string Phase { get; init; } = string.Empty;

    [JsonPropertyName("tone")]
    public string Tone { get; init; } = string.Empty;

    [JsonPropertyName("services")]
    public IReadOnlyList<string> Services { get; init; } = [];

    [JsonPropertyName("starts_at")]
    public string StartsAt { get; init; } = string.Empty;

    [JsonPropertyName("ends_at")]
    // Written as null rather than omitted when there is no end.
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string? EndsAt { get; init; }

    [JsonPropertyName("key")]
    public string Key { get; init; } = string.Empty;

    /// <summary>
    /// Presentation palette derived from level and phase; the authored tone must match it.
    /// </summary>
    public static string ToneOf(string level, string phase) => phase switch
    {
        "resolved" or "completed" => "ok",
        "planned" or "in_progress" => "maintenance",
        _ => level switch
        {
            "degraded" => "warning",
            "partial_outage" => "danger",
            "major_outage" => "critical",
            "maintenance" => "maintenance",
            _ => "info",
        },
    };

    /// <summary>Validates the banner and normalises its service list; null when anything is off.</summary>
    internal ServiceBanner? Checked()
    {
        if (!Identifier().IsMatch(Id) || !Levels.Contains(Level, System.StringComparer.Ordinal))
        {
            return null;
        }

        var phases = Kind switch
        {
            "incident" => IncidentPhases,
            "maintenance" => MaintenancePhases,
            _ => null,
        };
        if (phases is null || !phases.Contains(Phase, System.StringComparer.Ordinal))
        {
            return null;
        }

        // A maintenance is the sole way to declare one (a "maintenance" level incident cannot
        // smuggle itself past the stricter field rules below), and the palette agrees with the level.
        if (Kind is "maintenance" != (Level == "maintenance") || Tone != ToneOf(Level, Phase) || !IsMoment(StartsAt))
        {
            return null;
        }

        // A maintenance must name its end; any end given must be a valid moment.
        if (EndsAt is null ? Kind == "maintenance" : !IsMoment(EndsAt))
        {
            return null;
        }

        if (!IsKeyFor(Key, Id, Phase) || Canonical(Services) is not { } list)
        {
            return null;
        }

        // The copy carries the canonical list, while this instance keeps the authored one.
        return this with { Services = list };
    }

    /// <summary>'all', or the unique named keys reordered into catalogue order.</summary>
    private static string[]? Canonical(IReadOnlyList<string> services)
    {
        // "all" counts only when it stands alone. Mixed with names, it fails the catalogue lookup
        // below.
        if (services is [All])
        {
            return [All];
        }
        // More entries than the catalogue holds must include a duplicate, so such lists are
        // rejected early.
        if (services.Count == 0 || services.Count > Order.Length)
        {
            return null;
        }

        bool[] named = new bool[Order.Length];
        foreach (var key in services)
        {
            var ordinal = System.Array.IndexOf(Order, key);
            if (ordinal < 0 || named[ordinal])
            {
                return null;
            }
            named[ordinal] = true;
        }

        // For example, ["mail", "drive"] becomes ["drive", "mail"].
        return [.. Order.Where((_, at) => named[at])];
    }

    private static bool IsMoment(string text)
    {
        var match = Rfc3339().Match(text);
        // The parse format has no fraction, so the fraction is cut out before parsing. The parse
        // still rejects impossible values the pattern lets through, such as month 13.
        return match.Success && System.DateTimeOffset.TryParseExact(
            match.Groups["fraction"].Success ? text.Remove(match.Groups["fraction"].Index, match.Groups["fraction"].Length) : text,
            "yyyy-MM-dd'T'HH:mm:ssK",
            CultureInfo.InvariantCulture,
            DateTimeStyles.None,
            out _);
    }

    /// <summary>
    /// For example, id "ab", phase "ongoing" and key "ab:12:ongoing" give between = 13 - 2 - 1 - 7
    /// - 1 = 2, the length of "12".
    /// </summary>
    private static bool IsKeyFor(string key, string id, string phase)
    {
        // Pin the exact shape: id:<ordinal>:phase.
        var between = key.Length - id.Length - 1 - phase.Length - 1;
        // The range check comes first, so a short key never reaches a negative span length. The
        // ordinal is 1 to 10 digits with no leading zero.
        return between is >= 1 and <= 10
            && key.StartsWith(id + ":", System.StringComparison.Ordinal)
            && key.EndsWith(":" + phase, System.StringComparison.Ordinal)
            && key[id.Length + 1] is >= '1' and <= '9'
            && !key.AsSpan(id.Length + 1, between).ContainsAnyExceptInRange('0', '9');
    }

    [GeneratedRegex(@"^[0-9]{4}-[0-9]{2}-[0-9]{2}T[0-9]{2}:[0-9]{2}:[0-9]{2}(?<fraction>\.[0-9]{1,9})?(Z|[+-][0-9]{2}:[0-9]{2})$", RegexOptions.CultureInvariant)]
    private static partial Regex Rfc3339();

    /// <summary>
    /// One to 64 characters, starting with a letter or digit.
    /// </summary>
    [GeneratedRegex("^[A-Za-z0-9][A-Za-z0-9._-]{0,63}$", RegexOptions.CultureInvariant)]
    private static partial Regex Identifier();
}
