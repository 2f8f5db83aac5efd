using System;

namespace BrareRio.Core.Index;

/// <summary>
/// A single pending item in the durable outbox.
/// </summary>
public sealed record Operation
{
    public required long Id { get; init; }
    /// <summary>
    /// Null when the step belongs to no file entry.
    /// </summary>
    public Guid? EntryId { get; init; }
    public required OperationKind Kind { get; init; }
    /// <summary>
    /// Defaults to an empty JSON object, so a step built without an explicit payload still carries
    /// valid JSON.
    /// </summary>
    public string Payload { get; init; } = "{}";

    /// <summary>
    /// An in-flight upload job this operation belongs to, if any.
    /// </summary>
    public Guid? UploadId { get; init; }
    public int Attempts { get; init; }
    public DateTimeOffset NextTryAt { get; init; }
    public string? LastError { get; init; }
}
