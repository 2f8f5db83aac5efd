/*
 * Holds the user's client preferences, serialised as JSON under snake_case names, plus values
 * derived from them. A fresh instance pauses on metered connections and battery saver, has zero
 * rate limits, follows the system language, shows notifications and excludes nothing. Transfers
 * inverts the two pause flags, and the byte rates scale kilobits per second by 1024. SameAs
 * compares every stored setting, including the exclusion list's contents.
 */
namespace BrareRio.Linux.Engine;

public sealed record ClientSettings
{
    public const int KilobyteSize = 1024;
    public const int MinLimitKbps = 64;
    public const int MaxLimitKbps = 1_000_000;
    public const int MaxExclusions = 100;
    public const int MaxPatternLength = 260;

    public static ClientSettings Defaults { get; } = new();

    [System.Text.Json.Serialization.JsonPropertyName("pause_on_metered")]
    public bool PauseOnMetered { get; init; } = true;

    [System.Text.Json.Serialization.JsonPropertyName("pause_on_battery_saver")]
    public bool PauseOnBatterySaver { get; init; } = true;

    [System.Text.Json.Serialization.JsonPropertyName("upload_limit_kbps")]
    public int UploadLimitKbps { get; init; }

    [System.Text.Json.Serialization.JsonPropertyName("download_limit_kbps")]
    public int DownloadLimitKbps { get; init; }

    // "auto" follows the operating system's locale; "fr" and "en" are explicit.
    [System.Text.Json.Serialization.JsonPropertyName("language")]
    public string Language { get; init; } = "auto";

    [System.Text.Json.Serialization.JsonPropertyName("notifications")]
    public bool Notifications { get; init; } = true;

    [System.Text.Json.Serialization.JsonPropertyName("exclusions")]
    public IReadOnlyList<string> Exclusions { get; init; } = [];

    [System.Text.Json.Serialization.JsonIgnore]
    public TransferPreferences Transfers => new()
    {
        OnMeteredConnections = !PauseOnMetered,
        WhileSavingEnergy = !PauseOnBatterySaver
    };

    [System.Text.Json.Serialization.JsonIgnore]
    public long UploadBytesPerSecond => UploadLimitKbps * (long)KilobyteSize;

    [System.Text.Json.Serialization.JsonIgnore]
    public long DownloadBytesPerSecond => DownloadLimitKbps * (long)KilobyteSize;

    /// <summary>
    /// Any value other than "fr" or "en", such as "auto" or an unknown code, defers to the machine
    /// language. Only "en" in any case yields "en", so "de" yields "fr".
    /// </summary>
    public string Locale(string machineLanguage) => Language switch
    {
        "fr" => "fr",
        "en" => "en",
        _ => "en".Equals(machineLanguage, StringComparison.OrdinalIgnoreCase) ? "en" : "fr"
    };

    /// <summary>
    /// The record's generated equality would compare Exclusions by reference, so this compares the
    /// lists element by element in order, case-sensitively. A null argument returns false.
    /// </summary>
    public bool SameAs(ClientSettings other) => other is not null &&
        PauseOnMetered == other.PauseOnMetered &&
        PauseOnBatterySaver == other.PauseOnBatterySaver &&
        UploadLimitKbps == other.UploadLimitKbps &&
        DownloadLimitKbps == other.DownloadLimitKbps &&
        Language == other.Language &&
        Notifications == other.Notifications &&
        Exclusions.SequenceEqual(other.Exclusions, StringComparer.Ordinal);
}

public sealed record SettingsChange(ClientSettings Settings, bool? StartOnLogin, string? Error);
