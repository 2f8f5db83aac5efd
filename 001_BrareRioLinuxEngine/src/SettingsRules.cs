using System.Text.Json;
using System.Text.Json.Nodes;

namespace BrareRio.Linux.Engine;

/// <summary>
/// Contrôle et application des réglages envoyés par l'interface.
/// </summary>
public static class SettingsRules
{
    /// <summary>
    /// Applique les champs connus d'un lot de réglages ; les champs
    /// inconnus sont ignorés. Le premier champ écarté annule le lot :
    /// les réglages courants sont rendus tels quels, avec l'erreur.
    /// </summary>
    public static SettingsChange Apply(ClientSettings current, JsonNode? patch)
    {
        // A patch that is not a JSON object (an array, a scalar or null) is refused as a whole
        // with "invalid_payload", and current is returned unchanged.
        ArgumentNullException.ThrowIfNull(current);
        if (patch is not JsonObject changes)
        {
            return new SettingsChange(current, null, "invalid_payload");
        }

        // Each `with` builds a new value, so a refusal partway through returns current without any
        // of the fields applied before it.
        var settings = current;
        // Null means the batch did not contain start_on_login.
        bool? startOnLogin = null;
        // Fields with no case below fall through the switch and are ignored.
        foreach (var (field, raw) in changes)
        {
            switch (field)
            {
                case "start_on_login":
                    if (!Bool(raw, out var start))
                    {
                        // The error code is "invalid_" plus the field name, for example
                        // "invalid_upload_limit_kbps", which is the same code Check uses for that
                        // field.
                        return Refuse(current, field);
                    }
                    // Le départ à l'ouverture de session n'est pas stocké
                    // dans les réglages : la valeur est rendue à l'appelant.
                    startOnLogin = start;
                    break;
                case "pause_on_metered":
                    if (!Bool(raw, out var metered))
                    {
                        return Refuse(current, field);
                    }
                    settings = settings with { PauseOnMetered = metered };
                    break;
                case "pause_on_battery_saver":
                    if (!Bool(raw, out var battery))
                    {
                        return Refuse(current, field);
                    }
                    settings = settings with { PauseOnBatterySaver = battery };
                    break;
                case "notifications":
                    if (!Bool(raw, out var notifications))
                    {
                        return Refuse(current, field);
                    }
                    settings = settings with { Notifications = notifications };
                    break;
                case "upload_limit_kbps":
                    if (!Limit(raw, out var upload))
                    {
                        return Refuse(current, field);
                    }
                    settings = settings with { UploadLimitKbps = upload };
                    break;
                case "download_limit_kbps":
                    if (!Limit(raw, out var download))
                    {
                        return Refuse(current, field);
                    }
                    settings = settings with { DownloadLimitKbps = download };
                    break;
                case "language":
                    if (!Text(raw, out var language) || !IsLanguage(language))
                    {
                        return Refuse(current, field);
                    }
                    settings = settings with { Language = language };
                    break;
                case "exclusions":
                    if (!Patterns(raw, out var exclusions))
                    {
                        return Refuse(current, field);
                    }
                    settings = settings with { Exclusions = exclusions };
                    break;
            }
        }

        return new SettingsChange(settings, startOnLogin, null);
    }

    /// <summary>
    /// Vérifie un jeu de réglages complet ; rend le code d'erreur du
    /// premier champ invalide, ou <c>null</c> si tout est valable.
    /// </summary>
    public static string? Check(ClientSettings settings)
    {
        ArgumentNullException.ThrowIfNull(settings);
        // The checks run in a fixed order, so when several fields are bad, only the first one's
        // code is reported.
        return !IsLimit(settings.UploadLimitKbps)
            ? "invalid_upload_limit_kbps"
            : !IsLimit(settings.DownloadLimitKbps)
                ? "invalid_download_limit_kbps"
                : !IsLanguage(settings.Language)
                    ? "invalid_language"
                    : settings.Exclusions is null || settings.Exclusions.Count > ClientSettings.MaxExclusions
                        || !settings.Exclusions.All(IsPattern)
                            ? "invalid_exclusions"
                            : null;
    }

    /// <summary>
    /// Accepted values are 0 or 64 through 1,000,000, so 1 to 63 is refused.
    /// </summary>
    public static bool IsLimit(long kbps) => kbps is 0 or >= ClientSettings.MinLimitKbps and <= ClientSettings.MaxLimitKbps;

    public static bool IsLanguage(string? value) => value is "auto" or "fr" or "en";

    /// <summary>
    /// Un motif d'exclusion : non vide, au plus 260 caractères, sans
    /// caractère de contrôle ni séparateur de chemin ou de lecteur.
    /// </summary>
    public static bool IsPattern(string? value)
    {
        // The length is tested before the whitespace test, so an all-space pattern of valid length
        // is still refused.
        if (value is not { Length: > 0 and <= ClientSettings.MaxPatternLength }
            || string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        return !value.Any(c => char.IsControl(c) || c is '/' or ':' or '\\');
    }

    private static SettingsChange Refuse(ClientSettings current, string field)
        => new(current, null, "invalid_" + field);

    private static bool Bool(JsonNode? value, out bool result)
    {
        result = false;
        // Only JSON true or false is accepted. The string "true" and the number 1 are refused.
        if (value is not JsonValue scalar
            || scalar.GetValueKind() is not (JsonValueKind.True or JsonValueKind.False))
        {
            return false;
        }

        result = scalar.GetValue<bool>();
        return true;
    }

    private static bool Text(JsonNode? value, out string result)
    {
        result = string.Empty;
        if (value is not JsonValue scalar || scalar.GetValueKind() is not JsonValueKind.String)
        {
            return false;
        }

        result = scalar.GetValue<string>();
        return true;
    }

    /// <summary>
    /// Une limite entière en Kio/s. Le nombre est borné avant la
    /// conversion en entier, pour qu'une valeur hors plage soit refusée
    /// par <see cref="IsLimit"/> au lieu de déborder.
    /// </summary>
    private static bool Limit(JsonNode? value, out int result)
    {
        result = 0;
        // A fraction such as 64.5 fails the Floor test. The clamp keeps the cast to long in range:
        // 1e12 becomes 1,000,001 and -5 becomes -1, and IsLimit refuses both.
        if (value is not JsonValue scalar || scalar.GetValueKind() is not JsonValueKind.Number
            || !scalar.TryGetValue(out double number) || double.IsNaN(number) || number != Math.Floor(number)
            || !IsLimit((long)Math.Clamp(number, -1D, 1_000_001D)))
        {
            return false;
        }

        // The number has already been checked as a whole number within the limit range, so this
        // cast cannot overflow.
        result = (int)number;
        return true;
    }

    private static bool Patterns(JsonNode? value, out IReadOnlyList<string> result)
    {
        result = Array.Empty<string>();
        // The cap of 100 applies to the raw count, before duplicates are removed.
        if (value is not JsonArray list || list.Count > ClientSettings.MaxExclusions)
        {
            return false;
        }

        var patterns = new List<string>(list.Count);
        foreach (var entry in list)
        {
            if (!Text(entry, out var pattern) || !IsPattern(pattern))
            {
                return false;
            }

            // Duplicates are dropped ignoring case, keeping the first spelling: ["*.tmp", "*.TMP"]
            // becomes ["*.tmp"].
            if (!patterns.Contains(pattern, StringComparer.OrdinalIgnoreCase))
            {
                patterns.Add(pattern);
            }
        }

        result = patterns;
        return true;
    }
}
