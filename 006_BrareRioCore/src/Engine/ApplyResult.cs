namespace BrareRio.Core.Engine;

public sealed record ApplyResult(
    int Upserted,
    int Gone,
    int Forgotten,
    string? Cursor,
    bool HasMore)
{
    /// <summary>
    /// Entries known to the local disk that the page changed or removed.
    /// </summary>
    public IReadOnlyList<Guid> Touched { get; init; } = [];
    /// <summary>
    /// Every entry a removal affected, descendants included, whether or not it was ever on the
    /// local disk.
    /// </summary>
    public IReadOnlyList<Guid> Trashed { get; init; } = [];

    /// <summary>
    /// Identifiers whose records were released at the end of a re-walk that followed a
    /// restored catalogue.
    /// </summary>
    public IReadOnlyList<Guid> Released { get; init; } = [];

    /// <summary>
    /// True only for the result of the page that finished a re-walk.
    /// </summary>
    public bool Resynchronised { get; init; }
}
