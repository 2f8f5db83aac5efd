/*
 * Holds the element types used inside list-valued payloads: activity items, recent transfer
 * entries and backup entries. BridgeJson does not register them directly, but the source generator
 * also builds metadata for types reachable through registered properties, so they follow its
 * null-skipping option.
 */
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

public sealed class ActivityItemPayload
{
    [JsonPropertyName("id")]
    public string? Id { get; init; }

    [JsonPropertyName("message")]
    public string? Message { get; set; }

    [JsonPropertyName("status")]
    public string? Status { get; set; }

    [JsonPropertyName("timeLabel")]
    public string? TimeLabel { get; set; }

    [JsonPropertyName("rel")]
    public string? Rel { get; set; }

    [JsonPropertyName("absolutePath")]
    public string? AbsolutePath { get; set; }
}

public sealed class TransferRecentPayload
{
    [JsonPropertyName("message")]
    public string? Message { get; set; }

    [JsonPropertyName("kind")]
    public string? Kind { get; set; }

    [JsonPropertyName("status")]
    public string? Status { get; set; }

    [JsonPropertyName("timeLabel")]
    public string? TimeLabel { get; set; }
}

/// <summary>
/// Every property is init-only, so a BackupPayload cannot change once built. Bytes and Files are
/// nullable and dropped from output when null, while Pending and Failed are always written, zero
/// included.
/// </summary>
public sealed class BackupPayload
{
    [JsonPropertyName("id")]
    public long Id { get; init; }

    [JsonPropertyName("name")]
    public string? Name { get; init; }

    [JsonPropertyName("path")]
    public string? Path { get; init; }

    [JsonPropertyName("remotePath")]
    public string? RemotePath { get; init; }

    [JsonPropertyName("enabled")]
    public bool Enabled { get; init; }

    [JsonPropertyName("phase")]
    public string? Phase { get; init; }

    [JsonPropertyName("pending")]
    public int Pending { get; init; }

    [JsonPropertyName("failed")]
    public int Failed { get; init; }

    [JsonPropertyName("lastRunAt")]
    public string? LastRunAt { get; init; }

    [JsonPropertyName("bytes")]
    public long? Bytes { get; init; }

    [JsonPropertyName("files")]
    public int? Files { get; init; }

    [JsonPropertyName("code")]
    public string? Code { get; init; }
}
