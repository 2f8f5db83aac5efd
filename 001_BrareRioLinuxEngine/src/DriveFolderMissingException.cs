/*
 * An IOException for a missing synchronization folder, carrying an optional inner exception as its
 * cause.
 */
namespace BrareRio.Linux.Engine;

/// <summary>The synchronization folder is missing.</summary>
public sealed class DriveFolderMissingException : IOException
{
    public DriveFolderMissingException(string message, Exception? inner = null)
        : base(message, inner)
    {
    }
}
