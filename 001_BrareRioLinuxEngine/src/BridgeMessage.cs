/*
 * Defines the JSON shapes sent over the bridge. There is one envelope type holding a version, a
 * type string, optional path fields and a raw payload, plus one class per payload kind. The
 * envelope keeps the payload unparsed, so a single envelope type can carry any payload class.
 * Every class maps its properties to camelCase keys through JsonPropertyName. The source-generated
 * BridgeJson context at the end registers all of these classes under one option that drops null
 * values when writing.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

/// <summary>Message from the Drive UI (process manager) to the engine — newline-delimited JSON.</summary>
public sealed class BridgeMessage
{
    /// <summary>
    /// Defaults to 1 when the "v" key is absent, because deserialization leaves the initializer's
    /// value in place for missing keys.
    /// </summary>
    [JsonPropertyName("v")]
    public int Version { get; set; } = 1;

    /// <summary>
    /// Starts as an empty string, so a message missing the "type" key still has a non-null Type,
    /// and an unset Type is still written out.
    /// </summary>
    [JsonPropertyName("type")]
    public string Type { get; set; } = "";

    [JsonPropertyName("targetId")]
    public string? TargetId { get; set; }

    [JsonPropertyName("path")]
    public string? Path { get; set; }

    [JsonPropertyName("oldPath")]
    public string? OldPath { get; set; }

    /// <summary>
    /// Stored as a raw JsonElement rather than a typed object, so the envelope can be read before
    /// choosing a payload class; a null Payload is left out of written JSON.
    /// </summary>
    [JsonPropertyName("payload")]
    public JsonElement? Payload { get; set; }
}

public sealed class StatusPayload
{
    [JsonPropertyName("userEmail")]
    public string? UserEmail { get; set; }

    [JsonPropertyName("online")]
    public bool Online { get; set; }

    [JsonPropertyName("paused")]
    public bool Paused { get; set; }

    [JsonPropertyName("backupCount")]
    public int BackupCount { get; set; }

    [JsonPropertyName("pendingTotal")]
    public int PendingTotal { get; set; }

    [JsonPropertyName("detail")]
    public string? Detail { get; set; }

    [JsonPropertyName("lastSyncAt")]
    public string? LastSyncAt { get; set; }

    [JsonPropertyName("nextSyncAt")]
    public string? NextSyncAt { get; set; }

    /// <summary>
    /// Unlike Online and Paused, this is nullable: a null InSync removes the "inSync" key under the
    /// WhenWritingNull option, while the plain bools are always written, false included.
    /// </summary>
    [JsonPropertyName("inSync")]
    public bool? InSync { get; set; }
}

public sealed class ProblemsPayload
{
    [JsonPropertyName("blocking")]
    public int Blocking { get; set; }

    [JsonPropertyName("pending")]
    public int Pending { get; set; }

    [JsonPropertyName("issues")]
    public List<string>? Issues { get; set; }
}

public sealed class ActivityPayload
{
    [JsonPropertyName("items")]
    public IReadOnlyList<ActivityItemPayload> Items { get; init; } = [];
}

public sealed class TransfersPayload
{
    [JsonPropertyName("activeUploads")]
    public int ActiveUploads { get; set; }

    [JsonPropertyName("activeDownloads")]
    public int ActiveDownloads { get; set; }

    [JsonPropertyName("queuedUploads")]
    public int QueuedUploads { get; set; }

    [JsonPropertyName("pendingPush")]
    public int PendingPush { get; set; }

    [JsonPropertyName("recent")]
    public List<TransferRecentPayload>? Recent { get; set; }
}

public sealed class NavigatePayload
{
    [JsonPropertyName("section")]
    public string Section { get; set; } = "";
}

public sealed class SettingsPayload
{
    [JsonPropertyName("launchAtStartup")]
    public bool LaunchAtStartup { get; set; }

    [JsonPropertyName("watchLargeFiles")]
    public bool WatchLargeFiles { get; set; }

    [JsonPropertyName("pauseWhenInactive")]
    public bool PauseWhenInactive { get; set; }

    [JsonPropertyName("notifyOnConflict")]
    public bool NotifyOnConflict { get; set; }

    [JsonPropertyName("syncIntervalMinutes")]
    public int SyncIntervalMinutes { get; set; }
}

public sealed class LocalSpacePayload
{
    [JsonPropertyName("driveRoot")]
    public string? DriveRoot { get; set; }

    [JsonPropertyName("driveSize")]
    public string? DriveSize { get; set; }
}

public sealed class FreedPayload
{
    [JsonPropertyName("bytes")]
    public long Bytes { get; set; }

    [JsonPropertyName("label")]
    public string? Label { get; set; }

    [JsonPropertyName("totalSinceMark")]
    public long TotalSinceMark { get; set; }

    /// <summary>
    /// The wire key is "sinceActionLabel" even though the property is CurrentSessionLabel; its
    /// non-null default keeps the key present in output unless the property is set to null.
    /// </summary>
    [JsonPropertyName("sinceActionLabel")]
    public string CurrentSessionLabel { get; set; } = "This session";
}

public sealed class AvatarPayload
{
    [JsonPropertyName("data")]
    public string? Data { get; init; }
}

public sealed class BackupsPayload
{
    [JsonPropertyName("backups")]
    public IReadOnlyList<BackupPayload> Backups { get; init; } = [];
}

public sealed class EstimatePayload
{
    /// <summary>
    /// Every property here is nullable, so any value left null is omitted from the written JSON
    /// instead of being sent as null.
    /// </summary>
    [JsonPropertyName("backupName")]
    public string? BackupName { get; set; }

    [JsonPropertyName("bytes")]
    public long? Bytes { get; set; }

    [JsonPropertyName("files")]
    public int? Files { get; set; }

    [JsonPropertyName("error")]
    public string? Error { get; set; }

    [JsonPropertyName("path")]
    public string? Path { get; set; }
}

public sealed class ExportPayload
{
    [JsonPropertyName("backupName")]
    public string? BackupName { get; set; }

    [JsonPropertyName("succeeded")]
    public int Succeeded { get; set; }

    [JsonPropertyName("failed")]
    public int Failed { get; set; }

    [JsonPropertyName("bytes")]
    public long? Bytes { get; set; }
}

[JsonSerializable(typeof(BridgeMessage))]
[JsonSerializable(typeof(StatusPayload))]
[JsonSerializable(typeof(ProblemsPayload))]
[JsonSerializable(typeof(ActivityPayload))]
[JsonSerializable(typeof(TransfersPayload))]
[JsonSerializable(typeof(NavigatePayload))]
[JsonSerializable(typeof(SettingsPayload))]
[JsonSerializable(typeof(LocalSpacePayload))]
[JsonSerializable(typeof(FreedPayload))]
[JsonSerializable(typeof(AvatarPayload))]
[JsonSerializable(typeof(BackupsPayload))]
[JsonSerializable(typeof(EstimatePayload))]
[JsonSerializable(typeof(ExportPayload))]
[JsonSourceGenerationOptions(DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull)]
internal sealed partial class BridgeJson : JsonSerializerContext;
