namespace BrareRio.Linux.Engine;

using BrareRio.Core.Index;

/// <summary>
/// The remains of downloads this app kept, in a folder of their own rather than
/// inside the sync root.
/// </summary>
public sealed class RecycledCopies
{
    public RecycledCopies(string root) => Root = root;

    public string Root { get; }

    /// <summary>
    /// Releases nothing on this platform and reports none released.
    /// </summary>
    public int Release(IndexedEntry entry, LocalIndex index)
    {
        // Always 0. Nothing on disk or in the index changes.
        return 0;
    }
}
