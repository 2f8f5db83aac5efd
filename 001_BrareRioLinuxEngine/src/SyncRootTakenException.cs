namespace BrareRio.Linux.Engine;

/// <summary>The synchronization folder is already taken.</summary>
public sealed class SyncRootTakenException : Exception
{
    /// <summary>
    /// Takes only a message; no overload carries an inner exception.
    /// </summary>
    public SyncRootTakenException(string message)
        : base(message)
    {
    }
}
