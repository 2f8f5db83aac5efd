namespace BrareRio.Core.Storage;

/// <summary>The names the local store keeps its facts under.</summary>
public static class StorageSchema
{
    /// <summary>Keys of the facts a pass records about itself.</summary>
    public static class Meta
    {
        /// <summary>The last local sweep.</summary>
        public const string LastSweep = "last_sweep";

        /// <summary>The last pass over the drive's change feed.</summary>
        public const string LastFeed = "last_feed";
    }
}
