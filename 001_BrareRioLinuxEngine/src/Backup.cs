/*
 * Records that define the JSON shapes for known folders, backup lists with folder suggestions,
 * export results and backup estimates. Each property is bound to an explicit lowercase or
 * snake_case JSON key, so renaming a C# property does not change the wire format.
 */
using BrareRio.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

/// <summary>
/// Key, Name and Path are required, so code that builds this record must set them, and
/// System.Text.Json rejects input that lacks them.
/// </summary>
public sealed record KnownFolderPayload
{
    [JsonPropertyName("key")]
    public required string Key { get; init; }

    [JsonPropertyName("name")]
    public required string Name { get; init; }

    [JsonPropertyName("path")]
    public required string Path { get; init; }

    [JsonPropertyName("added")]
    public bool Added { get; init; }
}

/// <summary>
/// Both lists start empty, so a missing JSON key gives an empty list rather than null; Cancelled
/// stays null when absent, which is distinct from false.
/// </summary>
public sealed record BackupsPayload
{
    [JsonPropertyName("items")]
    public IReadOnlyList<BackupPayload> Items { get; init; } = Array.Empty<BackupPayload>();

    [JsonPropertyName("suggestions")]
    public IReadOnlyList<KnownFolderPayload> Suggestions { get; init; } = Array.Empty<KnownFolderPayload>();

    [JsonPropertyName("cancelled")]
    public bool? Cancelled { get; init; }
}

/// <summary>
/// Both members are nullable, so a missing key leaves them null.
/// </summary>
public sealed record ExportPayload
{
    [JsonPropertyName("cancelled")]
    public bool? Cancelled { get; init; }

    [JsonPropertyName("name")]
    public string? Name { get; init; }
}

/// <summary>
/// Missing keys deserialize to zero or false.
/// </summary>
public sealed record EstimatePayload
{
    [JsonPropertyName("files")]
    public int Files { get; init; }

    [JsonPropertyName("bytes")]
    public long Bytes { get; init; }

    [JsonPropertyName("available_bytes")]
    public long AvailableBytes { get; init; }

    [JsonPropertyName("fits")]
    public bool Fits { get; init; }

    [JsonPropertyName("too_large")]
    public int TooLarge { get; init; }

    [JsonPropertyName("seconds")]
    public long Seconds { get; init; }

    [JsonPropertyName("rate_bytes_per_second")]
    public long RateBytesPerSecond { get; init; }

    [JsonPropertyName("rate_is_limit")]
    public bool RateIsLimit { get; init; }
}
