namespace BrareRio.Linux.Engine.Explorer;

/// <summary>
/// What came of an <see cref="ExplorerRequest"/>: an outcome, and what to show or do with it.
/// </summary>
public sealed record ExplorerAnswer
{
    /// <summary>The text to put on the clipboard, if any.</summary>
    public string? Copy { get; init; }

    /// <summary>The address to open, if any.</summary>
    public Uri? Browse { get; init; }

    /// <summary>The message to show, if any.</summary>
    public string? Message { get; init; }

    /// <summary>The message to show should the copy fail, if any.</summary>
    public string? CopyFailed { get; init; }

    /// <summary>The outcome of the request.</summary>
    public required string Outcome { get; init; }
}
