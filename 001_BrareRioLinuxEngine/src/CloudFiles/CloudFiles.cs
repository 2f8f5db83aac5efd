using System.Text.Json;
using BrareRio.Core.Api;
using BrareRio.Core.Index;

namespace BrareRio.Linux.Engine.CloudFiles;

// One folder's contents as placeholders. Same contract on both platforms.
public sealed record PlaceholderSpec
{
    public required string Name    { get; init; }
    public required bool   IsDirectory { get; init; }
    public           long  Size    { get; init; }

    // The server's clock, truncated to whole milliseconds.
    private readonly DateTimeOffset _mtime;

    public required DateTimeOffset MTime
    {
        get => _mtime;
        // Drops the sub-millisecond ticks (10,000 ticks per millisecond), so a time 2.3456 ms past
        // the second is stored as 2 ms past it. The offset is kept.
        init => _mtime = value.AddTicks(-(value.Ticks % 10_000));
    }
    public required FileIdentity Identity { get; init; }
    public           bool        InSync   { get; init; } = true;

    /// <summary>
    /// A root counts as a directory. Directories always report size 0, whatever the index holds. An
    /// entry with no version gets Guid.Empty as its version.
    /// </summary>
    public static PlaceholderSpec For(IndexedEntry entry)
    {
        ArgumentNullException.ThrowIfNull(entry);
        var dir = entry.Kind is EntryKind.Folder or EntryKind.Root;
        return new PlaceholderSpec
        {
            Name        = entry.Name,
            IsDirectory = dir,
            Size        = dir ? 0 : entry.Size,
            MTime       = entry.RemoteMTime,
            Identity    = new FileIdentity(entry.EntryId, entry.VersionId ?? Guid.Empty),
        };
    }
}

// Why a batch of creations did or did not place one child: created, already there,
// or failed.
public readonly record struct PlaceholderOutcome(string Name, int HResult)
{
    public const int Ok = 0;

    // Both existing spellings mean the file is there.
    public const int FileExists     = unchecked((int)0x80070050);   // __HRESULT_FROM_WIN32(ERROR_FILE_EXISTS)
    public const int AlreadyExists  = unchecked((int)0x800700B7);   // __HRESULT_FROM_WIN32(ERROR_ALREADY_EXISTS)

    public bool Created => HResult == Ok;
    public bool Existed => HResult is FileExists or AlreadyExists;
    /// <summary>
    /// Any HResult that is neither Ok nor one of the two existing codes counts as a failure.
    /// </summary>
    public bool Failed  => !Created && !Existed;

    /// <summary>
    /// Lowercase two's-complement hex, so FileExists reads "placeholder_0x80070050".
    /// </summary>
    public string ErrorCode => $"placeholder_0x{HResult:x8}";
}

// The OS's hydration surface: a Cloud Files sync root on Windows, FUSE on Linux.
public interface IPlaceholders
{
    // Create whichever of these do not already exist. Existing entries are left untouched.
    // Reported per child, never a thrown failure mid-list: one refusal must not lose the
    // rest of the batch.
    IReadOnlyList<PlaceholderOutcome> Create(string parentRelativePath, IReadOnlyList<PlaceholderSpec> children);

    // Replace what the OS knows about an entry after the index changed: bigger file,
    // new version, new name, optionally dropping the local content.
    void Update(string relativePath, PlaceholderSpec spec, bool dehydrate = false);

    void SetInSync(string relativePath, bool inSync);

    // Adopt a file that already sits at the path, in place: convert it to a placeholder
    // carrying the verified identity, leave the bytes as hydrated. The outcome is a
    // verdict a caller acts on without reading exceptions.
    Adoption Adopt(string relativePath, FileIdentity identity);

    // The former name of Adopt.
    Adoption Claim(string relativePath, FileIdentity identity) => Adopt(relativePath, identity);

    // Give up an adoption, for a caller that decided after all that this machine's file
    // is not its own. Does nothing by default.
    void Disown(string relativePath) { }

    void SetPin(string relativePath, PinState state, bool recurse);

    // The file's identity, whatever it is now. None by default.
    FileIdentity? IdentityOf(string relativePath) => null;
}
