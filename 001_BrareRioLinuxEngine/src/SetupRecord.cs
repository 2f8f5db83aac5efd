using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

/// <summary>
///     The setup notes — a small companion next to the daemon's settings,
///     at a fixed place the launcher knows: where the drive is, when the setup
///     reminder was shown, and when setup was completed.
/// </summary>
public sealed record SetupRecord
{
    /// <summary>Where the app made the drive, or null before that.</summary>
    [JsonPropertyName("drive_root")]
    public string? DriveRoot { get; init; }

    /// <summary>When the setup reminder was shown, or null while it wasn't.</summary>
    [JsonPropertyName("reminded_at")]
    public DateTimeOffset? RemindedAt { get; init; }

    /// <summary>When setup was completed, or null while it isn't.</summary>
    [JsonPropertyName("completed_at")]
    public DateTimeOffset? CompletedAt { get; init; }
}
