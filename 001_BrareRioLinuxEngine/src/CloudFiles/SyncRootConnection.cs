namespace BrareRio.Linux.Engine.CloudFiles;

// One connected sync root: platform callbacks in, IPlaceholders and explicit requests out.
public sealed class SyncRootConnection : IDisposable
{
    private SyncRootConnection() { }

    /// <summary>
    /// Always zero, because no connection is ever made here.
    /// </summary>
    public long ConnectionKey => 0;

    public static bool Tracing { get; set; }

    /// <summary>
    /// Always throws on Linux, and the constructor is private, so no instance ever exists.
    /// </summary>
    public static SyncRootConnection Connect(string syncRootPath, FetchDispatcher fetches, ISyncRootEvents events) =>
        throw new PlatformNotSupportedException("Cloud Files does not exist on Linux");

    public void Dispose() { }
}
