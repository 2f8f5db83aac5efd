/*
 * Immutable records that System.Text.Json maps to fixed snake_case keys through JsonPropertyName,
 * carrying settings, local disk usage, pinned items, free-space results and backup status. Members
 * marked required must be set when built in code, and System.Text.Json rejects JSON that lacks
 * them.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

/// <summary>
/// Language is the only required member here; every other setting falls back to false or zero when
/// its key is absent.
/// </summary>
public sealed record SettingsPayload
{
    [JsonPropertyName("start_on_login")]
    public bool StartOnLogin { get; init; }

    [JsonPropertyName("start_on_login_locked")]
    public bool StartOnLoginLocked { get; init; }

    [JsonPropertyName("pause_on_metered")]
    public bool PauseOnMetered { get; init; }

    [JsonPropertyName("pause_on_battery_saver")]
    public bool PauseOnBatterySaver { get; init; }

    [JsonPropertyName("upload_limit_kbps")]
    public int UploadLimitKbps { get; init; }

    [JsonPropertyName("download_limit_kbps")]
    public int DownloadLimitKbps { get; init; }

    [JsonPropertyName("language")]
    public required string Language { get; init; }

    [JsonPropertyName("notifications")]
    public bool Notifications { get; init; }

    /// <summary>
    /// Defaults to an empty list when the key is omitted, so readers can iterate without a null
    /// check unless the JSON sends an explicit null.
    /// </summary>
    [JsonPropertyName("exclusions")]
    public IReadOnlyList<string> Exclusions { get; init; } = [];
}

public sealed record LocalSpacePayload
{
    [JsonPropertyName("hydrated_bytes")]
    public long HydratedBytes { get; init; }

    [JsonPropertyName("files")]
    public int Files { get; init; }

    [JsonPropertyName("pinned_bytes")]
    public long PinnedBytes { get; init; }

    /// <summary>
    /// Nothing here ties PinnedBytes to the sum of the Bytes values in this list, so each is only
    /// as consistent as its producer.
    /// </summary>
    [JsonPropertyName("pinned")]
    public IReadOnlyList<PinnedPayload> Pinned { get; init; } = [];
}

public sealed record PinnedPayload
{
    [JsonPropertyName("path")]
    public required string Path { get; init; }

    [JsonPropertyName("folder")]
    public bool Folder { get; init; }

    [JsonPropertyName("bytes")]
    public long Bytes { get; init; }
}

public sealed record FreedPayload
{
    [JsonPropertyName("freed_bytes")]
    public long FreedBytes { get; init; }

    [JsonPropertyName("files")]
    public int Files { get; init; }

    [JsonPropertyName("skipped")]
    public int Skipped { get; init; }
}

/// <summary>
/// Phase is a plain string, so its values are not checked during deserialization.
/// </summary>
public sealed record BackupPayload
{
    [JsonPropertyName("id")]
    public long Id { get; init; }

    [JsonPropertyName("name")]
    public required string Name { get; init; }

    [JsonPropertyName("path")]
    public required string Path { get; init; }

    [JsonPropertyName("remote_path")]
    public required string RemotePath { get; init; }

    [JsonPropertyName("enabled")]
    public bool Enabled { get; init; }

    [JsonPropertyName("phase")]
    public required string Phase { get; init; }

    [JsonPropertyName("pending")]
    public int Pending { get; init; }

    [JsonPropertyName("failed")]
    public int Failed { get; init; }

    /// <summary>
    /// Kept as text, so no date parsing happens here; unset nullable members serialize as JSON null
    /// under default options.
    /// </summary>
    [JsonPropertyName("last_run_at")]
    public string? LastRunAt { get; init; }

    [JsonPropertyName("bytes")]
    public long? Bytes { get; init; }

    [JsonPropertyName("files")]
    public int? Files { get; init; }

    [JsonPropertyName("code")]
    public string? Code { get; init; }
}
