/*
 * Records and classes that carry data to and from the service, with each property bound to a
 * snake_case JSON name through JsonPropertyName. UploadSession reports which chunk indices the
 * service already holds as inclusive ranges, and its Holds and Missing methods turn those ranges
 * into the list of chunks still to send. RangedContent wraps a downloaded stream and owns it. The
 * closing exception types give the failure cases their own names so callers can catch each one
 * apart.
 */
using System.Text.Json.Serialization;

namespace BrareRio.Core.Api;

/// <summary>An entry as the service names it.</summary>
public sealed record DriveEntry
{
    /// <summary>
    /// Id, Kind and Name are required members, so System.Text.Json deserialization throws if any of
    /// them is absent from the JSON.
    /// </summary>
    [JsonPropertyName("id")]
    public required Guid Id { get; init; }

    /// <summary>
    /// Null when the JSON omits parent_id or sends null.
    /// </summary>
    [JsonPropertyName("parent_id")]
    public Guid? ParentId { get; init; }

    [JsonPropertyName("kind")]
    public required EntryKind Kind { get; init; }

    [JsonPropertyName("name")]
    public required string Name { get; init; }

    /// <summary>
    /// Size, MTime and Revision are not required and fall back to 0 or default(DateTimeOffset) when
    /// absent.
    /// </summary>
    [JsonPropertyName("size")]
    public long Size { get; init; }

    [JsonPropertyName("mtime")]
    public DateTimeOffset MTime { get; init; }

    [JsonPropertyName("revision")]
    public long Revision { get; init; }

    [JsonPropertyName("current_version_id")]
    public Guid? CurrentVersionId { get; init; }

    [JsonPropertyName("trashed_at")]
    public DateTimeOffset? TrashedAt { get; init; }
}

/// <summary>One point in an entry's history.</summary>
public sealed record VersionInfo
{
    [JsonPropertyName("id")]
    public Guid Id { get; init; }

    [JsonPropertyName("seq")]
    public long Seq { get; init; }

    [JsonPropertyName("size")]
    public long Size { get; init; }

    [JsonPropertyName("mtime")]
    public DateTimeOffset MTime { get; init; }

    /// <summary>
    /// Defaults to an empty string rather than null when the JSON omits content_hash.
    /// </summary>
    [JsonPropertyName("content_hash")]
    public string ContentHash { get; init; } = "";

    [JsonPropertyName("current")]
    public bool Current { get; init; }
}

/// <summary>One chunk acknowledged: the content address, and whether the cloud already held it.</summary>
public sealed record ChunkAck
{
    [JsonPropertyName("index")]
    public int Index { get; init; }

    [JsonPropertyName("sha256")]
    public string Sha256 { get; init; } = "";

    [JsonPropertyName("duplicate")]
    public bool Duplicate { get; init; }
}

/// <summary>An upload session as the service reports it.</summary>
public sealed record UploadSession
{
    [JsonPropertyName("id")]
    public Guid Id { get; init; }

    [JsonPropertyName("parent_id")]
    public Guid ParentId { get; init; }

    [JsonPropertyName("name")]
    public string Name { get; init; } = "";

    [JsonPropertyName("size")]
    public long Size { get; init; }

    [JsonPropertyName("mtime")]
    public DateTimeOffset MTime { get; init; }

    [JsonPropertyName("block_size")]
    public int BlockSize { get; init; }

    /// <summary>
    /// Missing() walks 0 through ChunkCount-1 and keeps each index that no range covers. For
    /// example, ChunkCount 5 with Received [[0,1],[3,3]] yields 2 and 4. Holds skips any range
    /// array whose length is not exactly two.
    /// </summary>
    [JsonPropertyName("chunk_count")]
    public int ChunkCount { get; init; }

    [JsonPropertyName("state")]
    public string State { get; init; } = "";

    [JsonPropertyName("expires_at")]
    public DateTimeOffset ExpiresAt { get; init; }

    /// <summary>Held index ranges, inclusive both ends.</summary>
    [JsonPropertyName("received")]
    public IReadOnlyList<int[]> Received { get; init; } = [];

    [JsonPropertyName("entry_id")]
    public Guid? EntryId { get; init; }

    [JsonPropertyName("version_id")]
    public Guid? VersionId { get; init; }

    /// <summary>Whether a chunk index is already present.</summary>
    public bool Holds(int index) =>
        Received.Any(r => r.Length == 2 && index >= r[0] && index <= r[1]);

    /// <summary>Indices not yet present, in order.</summary>
    public IEnumerable<int> Missing() => Enumerable.Range(0, ChunkCount).Where(i => !Holds(i));
}

/// <summary>What a finished upload settled: the entry, and the version it completed.</summary>
public sealed record FinishResult
{
    [JsonPropertyName("entry")]
    public required DriveEntry Entry { get; init; }

    [JsonPropertyName("version")]
    public required VersionInfo Version { get; init; }
}

/// <summary>Downloaded content, possibly only a range of the whole.</summary>
public sealed class RangedContent(Stream content, string eTag, long totalSize, bool @partial) : IDisposable
{
    /// <summary>
    /// Disposing the wrapper disposes this stream, so the wrapper owns it.
    /// </summary>
    public Stream Content { get; } = content;
    public string ETag { get; } = eTag;
    public long TotalSize { get; } = totalSize;
    /// <summary>
    /// When Partial is true, Content holds only a range, while TotalSize still gives the length of
    /// the whole content.
    /// </summary>
    public bool Partial { get; } = @partial;

    public void Dispose() => Content.Dispose();
}

public sealed class UploadClosedException(string message) : Exception(message);

/// <summary>
/// Copies the message, status code and inner exception from the wrapped HttpRequestException.
/// Handlers that catch HttpRequestException therefore catch this too and see the same StatusCode.
/// </summary>
public sealed class FinishPendingException(HttpRequestException cause)
    : HttpRequestException(cause.Message, cause, cause.StatusCode);

public sealed class ContentChangedException(string message) : Exception(message);

public sealed class ResyncRequiredException(string message) : Exception(message);

public sealed class CatalogRestoredException(string message) : Exception(message);
