using System;
using System.IO;
using System.Linq;
using System.Text;
using BrareRio.Linux.Engine.Backups;

namespace BrareRio.Linux.Engine;

/// <summary>
///     The rule for choosing where the drive lives, shared by every launcher.
///     <see cref="Under" /> is what "choose folder" builds out of a
///     picked location; <see cref="Refusal" /> says why a folder is no good, or
///     that it's fine. Neither logs nor shows anything — the caller decides what
///     a refusal means (a daemon log line, or an error in the window), and keeps
///     its own texts.
/// </summary>
public static class DriveLocation
{
    /// <summary>The folder every choice of location gets, on a blank one.</summary>
    public const string FolderName = "Miritia Drive";

    /// <summary>
    ///     The longest folder the drive is made at, in UTF-8 bytes.
    /// </summary>
    public const int MaxLength = 1024;

    /// <summary>
    ///     The folder a picked location becomes: a picked folder that's
    ///     already a blank <c>Miritia Drive</c> folder is taken as it is (so a pick
    ///     you gave up on, or a re-pick, doesn't pile <c>Miritia Drive/Miritia Drive</c>);
    ///     anything else — a drive's root, a <c>Documents</c>, a non-blank folder,
    ///     a <c>Miritia Drive</c> with something inside it — gets <c>Miritia Drive</c>
    ///     made in it, which <see cref="Refusal" /> then judges.
    /// </summary>
    public static string Under(string picked)
    {
        // A null, empty or all-whitespace pick throws rather than turning into a bare "Miritia
        // Drive" under the working folder.
        ArgumentException.ThrowIfNullOrWhiteSpace(picked);
        var folder = BackupPaths.Trim(picked.Trim());
        // Only a folder named exactly FolderName (ordinal, case-sensitive) that exists and is
        // empty is kept. An empty "/home/a/Miritia Drive" stays as it is, and one with a file
        // inside becomes "/home/a/Miritia Drive/Miritia Drive".
        return Path.GetFileName(folder) == FolderName
            && Directory.Exists(folder)
            && RootOwner.Empty(folder)
            ? folder
            : Path.Combine(folder, FolderName);
    }

    /// <summary>
    ///     Why a drive cannot be made at <paramref name="folder" /> (the full
    ///     path the drive would be made in): the refusal's kind, or null when
    ///     the folder is fine.
    /// </summary>
    public static string? Refusal(string folder) => Judge(Probe(folder));

    /// <summary>
    ///     Why a drive cannot be made for the facts <paramref name="facts" />
    ///     says. The same answer, but judging facts that were gathered earlier
    ///     (the launcher's form, so opening the window doesn't wait on
    ///     the filesystem).
    /// </summary>
    public static string? Judge(LocationFacts facts)
    {
        ArgumentNullException.ThrowIfNull(facts);
        // The first failing check wins, so a network folder that is also non-empty reports
        // not_local. Callers that map kinds to texts see one reason only.
        if (!facts.OnLocalDrive) return "not_local";
        if (facts.Detachable) return "not_fixed";
        if (!FileSystems.KeepsIdentities(facts.Format)) return "not_supported_fs";
        // The limit counts UTF-8 bytes, not characters: 400 three-byte characters make 1200 bytes
        // and are refused.
        if (Encoding.UTF8.GetByteCount(facts.Folder) > MaxLength) return "too_long";
        if (facts.System) return "system_folder";
        if (facts.InKnownFolder) return "in_known_folder";
        if (facts.InSyncRoot) return "in_sync_root";
        if (facts.LinkOnPath) return "link_on_path";
        if (facts.Unreadable) return "access_denied";
        if (facts.IsFile) return "not_a_folder";
        // A folder that doesn't exist yet is acceptable, and Probe reports Empty for it. Only an
        // existing folder with entries is refused.
        if (!facts.Exists || facts.Empty) return null;
        return "not_empty";
    }

    /// <summary>
    ///     What has to be known about a folder before it's used for a drive
    ///     (the launcher probes in the background, while the window is
    ///     open; <see cref="Refusal" /> keeps probing for code that has no feed).
    ///     Probing doesn't create anything — the folder may not exist yet.
    /// </summary>
    public static LocationFacts Probe(string folder)
    {
        ArgumentNullException.ThrowIfNull(folder);
        string full;
        try
        {
            full = BackupPaths.Trim(Path.GetFullPath(folder.Trim()));
        }
        catch (Exception e) when (e is ArgumentException or NotSupportedException
                                    or PathTooLongException)
        {
            // Only Folder is set, with the raw input, so OnLocalDrive stays false and Judge
            // answers not_local.
            return new LocationFacts { Folder = folder };
        }
        // The folder may not exist yet, so the filesystem, mount, real path and free space are
        // taken from the nearest existing ancestor. For "/home/a/x/Miritia Drive" with only
        // "/home/a" present, "/home/a" is probed. At the root the parent is null and the walk
        // stops.
        var at = full;
        while (!Directory.Exists(at) && !File.Exists(at))
        {
            var parent = Path.GetDirectoryName(at);
            if (parent is null) break;
            at = parent;
        }
        var format = FileSystems.KindOf(at);
        var mount = FileSystems.MountPointOf(at);
        // A null real path becomes Unreadable, which Judge reports as access_denied.
        var real = FileSystems.RealPath(at);
        var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        long? free = null;
        try
        {
            // Without a mount point the free space is asked of the probed ancestor itself.
            free = new DriveInfo(mount ?? at).AvailableFreeSpace;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException
                                    or ArgumentException)
        {
            // The free space is only shown, not a reason to refuse the folder;
            // an unknown amount stays null.
        }
        // LinkOnPath compares the resolved ancestor with its own path, so only links on the
        // existing part of the path are seen.
        return new LocationFacts
        {
            Folder = full,
            // An unknown filesystem or a network one is not a local drive.
            OnLocalDrive = format is not null && !FileSystems.IsRemote(format),
            // Removable media is mounted under /media or /run/media.
            Detachable = mount is not null
                && (mount.StartsWith("/media/", StringComparison.Ordinal)
                    || mount.StartsWith("/run/media/", StringComparison.Ordinal)),
            Format = format,
            FreeBytes = free,
            Unreadable = real is null,
            // A symbolic link somewhere on the existing part of the path.
            LinkOnPath = real is not null && !string.Equals(
                               real,
                               BackupPaths.Trim(at),
                               StringComparison.Ordinal),
            System = IsSystem(full, home),
            // The desktop's known folders (Documents and the like), or inside one.
            InKnownFolder = KnownFolders.Resolve("en")
                                        .Any(k => BackupPaths.Same(full, k.Item3)
                                               || BackupPaths.Inside(full, k.Item3)),
            // Linux has no sync-root registry to check.
            InSyncRoot = false,
            IsFile = File.Exists(full),
            Exists = Directory.Exists(full),
            Empty = !Directory.Exists(full) || RootOwner.Empty(full),
        };
    }

    /// <summary>
    ///     Whether a resolved location is a system folder, judged
    ///     against the user's home folder.
    /// </summary>
    internal static bool IsSystem(string full, string home) => LinuxPlaces.IsSystem(full, home);
}
