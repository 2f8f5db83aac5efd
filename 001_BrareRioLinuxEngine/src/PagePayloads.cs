/*
 * Record shapes for the JSON passed between the page and the engine: the BridgeMessage frame,
 * whose payload is a loose JsonNode, and typed payload records for activity, transfers, problems,
 * navigation, the avatar and the synced-folders choice. Each JsonPropertyName fixes the wire name,
 * so a C# property can be renamed freely but changing an attribute changes what the page reads.
 * Lists default to empty, so a payload built without items carries an empty array, not null.
 */
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace BrareRio.Linux.Engine;

/// <summary>
/// One frame between the page and the engine: the kind it is about, the id a reply echoes,
/// its payload, or the code of a failure.
/// </summary>
public sealed record BridgeMessage
{
    [JsonPropertyName("id")]
    public string? Id { get; init; }

    /// <summary>
    /// Kind is marked required, so System.Text.Json rejects a frame without "kind" on
    /// deserialization; Id stays optional.
    /// </summary>
    [JsonPropertyName("kind")]
    public required string Kind { get; init; }

    /// <summary>
    /// A JsonNode, not a typed record, so this one frame type can carry any payload shape below;
    /// its Kind tells the reader which shape to expect.
    /// </summary>
    [JsonPropertyName("payload")]
    public JsonNode? Payload { get; init; }

    [JsonPropertyName("error")]
    public string? Error { get; init; }
}

public sealed record ActivityPayload
{
    [JsonPropertyName("items")]
    public IReadOnlyList<ActivityItemPayload> Items { get; init; } = [];
}

public sealed record ActivityItemPayload
{
    [JsonPropertyName("id")]
    public string? Id { get; init; }

    /// <summary>
    /// Kept as a string, so the serializer imposes no date format; the sender picks it.
    /// </summary>
    [JsonPropertyName("at")]
    public string? At { get; init; }

    /// <summary>up | down | local</summary>
    [JsonPropertyName("direction")]
    public required string Direction { get; init; }

    [JsonPropertyName("kind")]
    public required string Kind { get; init; }

    [JsonPropertyName("name")]
    public required string Name { get; init; }

    [JsonPropertyName("path")]
    public required string Path { get; init; }

    /// <summary>
    /// Nullable, so a missing size stays distinct from a zero-byte one.
    /// </summary>
    [JsonPropertyName("size")]
    public long? Size { get; init; }

    /// <summary>done | failed</summary>
    [JsonPropertyName("outcome")]
    public required string Outcome { get; init; }

    [JsonPropertyName("code")]
    public string? Code { get; init; }
}

public sealed record TransfersPayload
{
    [JsonPropertyName("items")]
    public IReadOnlyList<TransferPayload> Items { get; init; } = [];
}

public sealed record TransferPayload
{
    [JsonPropertyName("id")]
    public required string Id { get; init; }

    /// <summary>up | down</summary>
    [JsonPropertyName("direction")]
    public required string Direction { get; init; }

    [JsonPropertyName("name")]
    public required string Name { get; init; }

    [JsonPropertyName("path")]
    public required string Path { get; init; }

    [JsonPropertyName("bytes")]
    public long Bytes { get; init; }

    /// <summary>
    /// Total may be null when the size is unknown, while Bytes always has a count, 0 by default.
    /// </summary>
    [JsonPropertyName("total")]
    public long? Total { get; init; }
}

public sealed record ProblemsPayload
{
    [JsonPropertyName("items")]
    public IReadOnlyList<ProblemPayload> Items { get; init; } = [];
}

public sealed record ProblemPayload
{
    /// <summary>An entry id, or a stuck work id with its prefix; none for a local-only problem.</summary>
    [JsonPropertyName("id")]
    public string? Id { get; init; }

    [JsonPropertyName("path")]
    public required string Path { get; init; }

    /// <summary>error | warning, or the entry's sync state</summary>
    [JsonPropertyName("state")]
    public required string State { get; init; }

    [JsonPropertyName("code")]
    public string? Code { get; init; }
}

public sealed record NavigatePayload
{
    [JsonPropertyName("view")]
    public required string View { get; init; }
}

public sealed record AvatarPayload
{
    /// <summary>The picture as a data: address, or null when there is none.</summary>
    [JsonPropertyName("data")]
    public string? Data { get; init; }
}

/// <summary>One folder of the synced-folders choice.</summary>
public sealed record SyncedFolderPayload
{
    [JsonPropertyName("id")]
    public required string Id { get; init; }

    [JsonPropertyName("name")]
    public required string Name { get; init; }

    [JsonPropertyName("checked")]
    public bool Checked { get; init; }

    [JsonPropertyName("inherited")]
    public bool Inherited { get; init; }

    /// <summary>
    /// Multi-word wire names are snake_case, unlike the C# names, so the page must use the
    /// attribute spelling.
    /// </summary>
    [JsonPropertyName("has_folders")]
    public bool HasFolders { get; init; }

    [JsonPropertyName("bytes")]
    public long Bytes { get; init; }

    [JsonPropertyName("files")]
    public int Files { get; init; }
}

public sealed record SyncedFoldersPayload
{
    [JsonPropertyName("full_copy")]
    public bool FullCopy { get; init; }

    /// <summary>
    /// Both byte counts are nullable so the payload can leave them unset, unlike the per-folder
    /// Bytes, which defaults to 0.
    /// </summary>
    [JsonPropertyName("free_bytes")]
    public long? FreeBytes { get; init; }

    [JsonPropertyName("selected_bytes")]
    public long? SelectedBytes { get; init; }

    [JsonPropertyName("folders")]
    public IReadOnlyList<SyncedFolderPayload> Folders { get; init; } = [];
}
