namespace BrareRio.Linux.Engine.CloudFiles;

// What a platform callback tells the engine about one item.
public sealed record CallbackNotice
{
    public required TransferHandle Handle     { get; init; }
    public          FileIdentity?  Identity   { get; init; }
    public required string         Path       { get; init; }
    public          long           FileSize   { get; init; }
    /// <summary>
    /// The destination of a rename. The router ignores a rename that has none.
    /// </summary>
    public          string?        TargetPath { get; init; }
}
