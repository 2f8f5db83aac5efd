/*
 * Holds one snapshot of the engine's status as an immutable record whose properties map to
 * snake_case JSON keys through System.Text.Json attributes. Values are set once, either by an
 * object initializer or by deserialization.
 */
namespace BrareRio.Linux.Engine;
/// <summary>
/// Because it is a sealed record, two payloads compare equal when every property matches. A
/// with-expression copies one and changes only the fields it names. The seven required members
/// (Activity, Stage, Root, Locale, DriveUrl, Device and Version) must be set in any initializer,
/// and System.Text.Json deserialization throws if their keys are absent.
/// </summary>
public sealed record StatusPayload
{
 [System.Text.Json.Serialization.JsonPropertyName("activity")]
 public required string Activity { get; init; }
 /// <summary>
 /// Reason is nullable and not required, so a payload may omit it. Under default serializer options
 /// it is written as JSON null.
 /// </summary>
 [System.Text.Json.Serialization.JsonPropertyName("reason")]
 public string? Reason { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("stage")]
 public required string Stage { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("pending")]
 public int Pending { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("missing")]
 public int Missing { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("failed")]
 public int Failed { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("unsyncable")]
 public int Unsyncable { get; init; }
 /// <summary>
 /// Byte counts use long, so sizes beyond int's roughly 2 GiB limit still fit.
 /// </summary>
 [System.Text.Json.Serialization.JsonPropertyName("used_bytes")]
 public long UsedBytes { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("quota_bytes")]
 public long QuotaBytes { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("paused")]
 public bool Paused { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("root")]
 public required string Root { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("account")]
 public string? Account { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("locale")]
 public required string Locale { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("queued")]
 public int Queued { get; init; }
 /// <summary>
 /// Timestamps such as this one are carried as plain strings. No format is checked or parsed here,
 /// so producer and consumer must agree on it.
 /// </summary>
 [System.Text.Json.Serialization.JsonPropertyName("last_synced_at")]
 public string? LastSyncedAt { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("paused_until")]
 public string? PausedUntil { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("trouble")]
 public string? Trouble { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("other_publisher")]
 public string? OtherPublisher { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("other_version")]
 public string? OtherVersion { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("name")]
 public string? Name { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("plan")]
 public string? Plan { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("account_url")]
 public string? AccountUrl { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("drive_url")]
 public required string DriveUrl { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("device")]
 public required string Device { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("version")]
 public required string Version { get; init; }
 /// <summary>
 /// ActivitySeq is a long, unlike the int counters, so it has a far larger range before overflow.
 /// </summary>
 [System.Text.Json.Serialization.JsonPropertyName("activity_seq")]
 public long ActivitySeq { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("backup_pending")]
 public int BackupPending { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("backup_failed")]
 public int BackupFailed { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("held_deletions")]
 public int HeldDeletions { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("held_bytes")]
 public long HeldBytes { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("avatar_key")]
 public string? AvatarKey { get; init; }
 /// <summary>
 /// The nullable long keeps "no value" (null) distinct from an explicit zero seconds.
 /// </summary>
 [System.Text.Json.Serialization.JsonPropertyName("trash_retention_seconds")]
 public long? TrashRetentionSeconds { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("hold")]
 public string? Hold { get; init; }
 /// <summary>
 /// Unset or missing booleans default to false.
 /// </summary>
 [System.Text.Json.Serialization.JsonPropertyName("awaiting_browser")]
 public bool AwaitingBrowser { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("long_paths")]
 public int LongPaths { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("long_paths_key")]
 public int LongPathsKey { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("problems_key")]
 public int ProblemsKey { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("refusal")]
 public string? Refusal { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("grace_download_until")]
 public string? GraceDownloadUntil { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("grace_delete_at")]
 public string? GraceDeleteAt { get; init; }
 [System.Text.Json.Serialization.JsonPropertyName("downloads_suspended")]
 public bool DownloadsSuspended { get; init; }
 /// <summary>
 /// ServiceStatus is not marked required. If it is not assigned, or its key is missing from JSON,
 /// it holds its type's default value.
 /// </summary>
 [System.Text.Json.Serialization.JsonPropertyName("service_status")]
 public PublicServiceStatus ServiceStatus { get; init; }
}
