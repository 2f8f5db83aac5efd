using System.Runtime.InteropServices;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

/// <summary>
/// Instantané de l'état de l'application que l'archive de diagnostic transporte en clair. Les éléments
/// produits ici sont des chaînes invariantes, afin qu'on les lise partout de la même manière.
/// </summary>
public sealed record DiagnosticState
{
    /// <summary>
    /// Host fields are set here, but an object initializer runs after the constructor and can still
    /// replace them.
    /// </summary>
    public DiagnosticState()
    {
        // Version.ToString yields dotted numbers, e.g. 10.0.19045.0, with no culture involved.
        Windows = Environment.OSVersion.Version.ToString();
        // Lowercased invariantly, e.g. X64 gives "x64", so the text is the same under every
        // culture.
        Architecture = RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant();
        DotNet = Environment.Version.ToString();
        // Empty rather than null, so counts and settings serialize as {} when nothing is added.
        Counts = new Dictionary<string, long>();
        Settings = new Dictionary<string, string>();
    }

    /// <summary>Instant de constitution de l'archive, simple marque de temps de l'export.</summary>
    [JsonPropertyName("exported_at")]
    public required string ExportedAt { get; init; }

    /// <summary>Version de l'application.</summary>
    [JsonPropertyName("version")]
    public required string Version { get; init; }

    /// <summary>Canal de diffusion.</summary>
    [JsonPropertyName("channel")]
    public required string Channel { get; init; }

    /// <summary>Version du système hôte.</summary>
    [JsonPropertyName("windows")]
    public string? Windows { get; init; }

    /// <summary>Architecture du système.</summary>
    [JsonPropertyName("architecture")]
    public string? Architecture { get; init; }

    /// <summary>Version de l'environnement d'exécution .NET.</summary>
    [JsonPropertyName("dotnet")]
    public string? DotNet { get; init; }

    /// <summary>Moteur de rendu.</summary>
    [JsonPropertyName("webview2")]
    public string? WebView2 { get; init; }

    /// <summary>Culture du poste.</summary>
    [JsonPropertyName("locale")]
    public string? Locale { get; init; }

    /// <summary>Lecteur et étiquette.</summary>
    [JsonPropertyName("drive")]
    public string? Drive { get; init; }

    /// <summary>Entité détentrice et racine synchronisée.</summary>
    [JsonPropertyName("issuer")]
    public string? Issuer { get; init; }

    /// <summary>Stade courant du pipeline d'un cycle de synchronisation.</summary>
    [JsonPropertyName("stage")]
    public string? Stage { get; init; }

    /// <summary>Activité courante du service.</summary>
    [JsonPropertyName("activity")]
    public string? Activity { get; init; }

    /// <summary>Cause de l'aller hors ligne.</summary>
    [JsonPropertyName("reason")]
    public string? Reason { get; init; }

    /// <summary>Description du problème ouvert.</summary>
    [JsonPropertyName("trouble")]
    public string? Trouble { get; init; }

    /// <summary>Fin d'une pause active.</summary>
    [JsonPropertyName("paused_until")]
    public string? PausedUntil { get; init; }

    /// <summary>Dernière synchronisation.</summary>
    [JsonPropertyName("last_synced_at")]
    public string? LastSyncedAt { get; init; }

    /// <summary>Compteurs d'éléments et d'octets.</summary>
    [JsonPropertyName("counts")]
    public IReadOnlyDictionary<string, long> Counts { get; init; }

    /// <summary>Réglages appliqués.</summary>
    [JsonPropertyName("settings")]
    public IReadOnlyDictionary<string, string> Settings { get; init; }
}
