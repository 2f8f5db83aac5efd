using BrareRio.Core.Index;

namespace BrareRio.Linux.Engine.CloudFiles;

/// <summary>
/// The placeholders of a registered sync root. Like <see cref="CloudFilesNative"/>, the Linux
/// stand-in: no sync root is ever registered here (<see cref="SyncRootRegistration.IsAvailable"/>
/// is false), so every call throws; the full copy lays real files through its own layer.
/// </summary>
public sealed class PlaceholdersNative(string root) : IPlaceholders, IDehydrator
{
    public IReadOnlyList<PlaceholderOutcome> Create(string parentRelativePath, IReadOnlyList<PlaceholderSpec> children) => throw Missing();

    public void Update(string relativePath, PlaceholderSpec spec, bool dehydrate = false) => throw Missing();

    public void SetInSync(string relativePath, bool inSync) => throw Missing();

    /// <summary>The root itself, which has no relative path to name it.</summary>
    public void SetRootInSync() => throw Missing();

    public Adoption Adopt(string relativePath, FileIdentity identity) => throw Missing();

    public void SetPin(string relativePath, PinState state, bool recurse) => throw Missing();

    public bool Dehydrate(string path) => throw Missing();

    private PlatformNotSupportedException Missing() =>
        new($"Cloud Files does not exist on Linux: {root} is no sync root");
}
