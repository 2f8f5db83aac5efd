namespace BrareRio.Linux.Engine.CloudFiles;

// CreateTree's account of a batch: which children it placed, found already there,
// skipped, or failed to place.
public readonly record struct TreeReport(int Created, int Existing, int Skipped, int Failed)
{
    /// <summary>
    /// Counts every child the batch considered, skipped ones included.
    /// </summary>
    public int Total => Created + Existing + Skipped + Failed;
}
