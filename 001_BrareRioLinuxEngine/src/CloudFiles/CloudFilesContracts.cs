namespace BrareRio.Linux.Engine.CloudFiles;

/// <summary>The platform calls that answer a hydration: <see cref="CloudFilesNative"/>, or a test double.</summary>
public interface ICloudFiles
{
    void TransferData(TransferHandle handle, long offset, ReadOnlySpan<byte> data);

    void FailTransfer(TransferHandle handle, long offset, long length, int ntStatus);

    void ReportProgress(TransferHandle handle, long total, long completed);

    void CompletePlaceholders(TransferHandle handle);
}

/// <summary>Hears each hydration begin and end, for the transfers list and the journal.</summary>
public interface IHydrationWatch
{
    /// <summary>The progress the fetch reports its bytes to.</summary>
    IProgress<long> Begin(HydrationRequest request);

    void Ended(HydrationRequest request, HydrationOutcome outcome, IProgress<long> progress);
}

/// <summary>The callbacks of a sync root that act on the account rather than on a local copy.</summary>
public interface ISyncRootEvents
{
    void Deleted(CallbackNotice notice);

    void Renamed(CallbackNotice notice);

    /// <summary>Whether the platform may drop this file's local content.</summary>
    bool MayDehydrate(CallbackNotice notice);
}

/// <summary>The verdict of <see cref="IPlaceholders.Adopt"/>.</summary>
public enum Adoption
{
    /// <summary>The file at the path now carries the identity.</summary>
    Converted,
}

/// <summary>The entry and the version a placeholder on disk names.</summary>
public sealed record PlaceholderIdentity(Guid EntryId, Guid? VersionId);
