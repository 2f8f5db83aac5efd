namespace BrareRio.Linux.Engine;

/// <summary>
///     What is known about a folder a drive may be made in, as
///     <see cref="DriveLocation.Probe" /> gathers it and
///     <see cref="DriveLocation.Judge" /> weighs it.
/// </summary>
public sealed record LocationFacts
{
    /// <summary>The full path the drive would be made in.</summary>
    public required string Folder { get; init; }

    /// <summary>Whether the folder is on a known, non-network filesystem.</summary>
    public bool OnLocalDrive { get; init; }

    /// <summary>Whether the folder is on removable media.</summary>
    public bool Detachable { get; init; }

    /// <summary>The filesystem's kind, or null when it couldn't be told.</summary>
    public string? Format { get; init; }

    /// <summary>Whether the folder is a system folder.</summary>
    public bool System { get; init; }

    /// <summary>Whether the folder is one of the desktop's known folders or inside one.</summary>
    public bool InKnownFolder { get; init; }

    /// <summary>Whether the folder is inside another sync root.</summary>
    public bool InSyncRoot { get; init; }

    /// <summary>Whether a symbolic link lies on the folder's path.</summary>
    public bool LinkOnPath { get; init; }

    /// <summary>Whether the folder's path couldn't be resolved.</summary>
    public bool Unreadable { get; init; }

    /// <summary>Whether the path names a file instead of a folder.</summary>
    public bool IsFile { get; init; }

    /// <summary>Whether the folder exists yet.</summary>
    public bool Exists { get; init; }

    /// <summary>Whether the folder is empty (or doesn't exist yet).</summary>
    public bool Empty { get; init; } = true;

    /// <summary>The free space where the folder lives, or null when unknown.</summary>
    public long? FreeBytes { get; init; }
}
