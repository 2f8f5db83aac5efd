namespace BrareRio.Linux.Engine.Backups;

using System.IO;

/// <summary>
/// The one path language every backup storage agrees on: absolute, forward slashes,
/// written with the case the file system has and not through a link, spelled out in
/// full.
/// </summary>
internal static class BackupPaths
{
    /// <summary>
    /// The canonical form of <paramref name="localPath"/>; throws
    /// <see cref="BackupRefusedException"/> with the reason when it will not do.
    /// </summary>
    public static string Canonical(string localPath)
    {
        if (string.IsNullOrWhiteSpace(localPath)) throw new BackupRefusedException("not_found");
        var full = LongPath.Shorten(localPath.Trim());
        // Paths in the \\.\ and \\?\ namespaces are refused as not a folder, before any
        // normalization is attempted.
        if (full.StartsWith(@"\\.\", StringComparison.Ordinal) || full.StartsWith(@"\\?\", StringComparison.Ordinal))
            throw new BackupRefusedException("not_a_folder");
        if (!Path.IsPathFullyQualified(full)) throw new BackupRefusedException("not_found");
        string normalized;
        try { normalized = Trim(Path.GetFullPath(full)); }
        catch (Exception ex) when (ex is ArgumentException or NotSupportedException or PathTooLongException)
            { throw new BackupRefusedException("not_found"); }
        // A file at the path is reported as not_a_folder; only when nothing is there does it
        // become not_found.
        if (File.Exists(normalized)) throw new BackupRefusedException("not_a_folder");
        if (!new DirectoryInfo(normalized).Exists) throw new BackupRefusedException("not_found");
        var final = BackupNative.FinalPath(normalized);
        if (final == null) throw new BackupRefusedException("not_found");
        // Trimmed again because the resolved path may end with a slash.
        return Trim(final);
    }

    /// <summary>
    /// Where <paramref name="path"/> really points, for the overlap checks: nothing
    /// more than normalized if it does not exist or cannot be resolved.
    /// </summary>
    public static string Resolved(string path)
    {
        string full;
        try { full = Trim(Path.GetFullPath(LongPath.Shorten(path))); }
        catch (Exception ex) when (ex is ArgumentException or NotSupportedException or PathTooLongException) { return path; }
        if (!Directory.Exists(full)) return full;
        return BackupNative.FinalPath(full) is { } final ? Trim(final) : full;
    }

    /// <summary>
    /// Why folder P cannot be a backup folder though it points at a real directory, or
    /// null when it can. The reasons are checked in a fixed order and the first one wins.
    /// </summary>
    public static string? Refusal(string canonical, string? syncRoot, IEnumerable<string> existing)
    {
        ArgumentNullException.ThrowIfNull(canonical);
        ArgumentNullException.ThrowIfNull(existing);
        if (IsSystem(canonical)) return "system_folder";
        if (FileSystems.IsRemote(FileSystems.KindOf(canonical))) return "network_folder";
        // The checks that compare paths look at where each side really points, because the
        // same folder written with different case or reached through a link would otherwise
        // be stored twice.
        if (!string.IsNullOrWhiteSpace(syncRoot))
        {
            var syncPath = Resolved(syncRoot!);
            if (Same(canonical, syncPath) || Inside(canonical, syncPath) || Inside(syncPath, canonical))
                return "overlaps_sync_root";
        }
        // Each stored folder is compared both as written and as it resolves now, so it still
        // matches after a link has moved; Distinct drops the second copy when both are equal.
        var backup = existing.SelectMany(p => new[] { p, Resolved(p) }).Distinct(StringComparer.Ordinal).ToList();
        // Every exact match is looked for before any overlap, so a duplicate reports already_added
        // even when another entry also overlaps.
        foreach (var path in backup) if (Same(canonical, path)) return "already_added";
        foreach (var path in backup)
            if (Inside(canonical, path) || Inside(path, canonical))
                return "overlaps_backup";
        return null;
    }

    /// <summary>
    /// Whether <paramref name="canonical"/> is one of the user's system folders, what
    /// those folders really point at, or a folder beneath them.
    /// </summary>
    private static bool IsSystem(string canonical)
    {
        // DoNotVerify returns the home path even when it does not exist yet.
        var home = Resolved(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile, Environment.SpecialFolderOption.DoNotVerify));
        if (LinuxPlaces.IsSystem(canonical, home)) return true;
        return LinuxPlaces.Beneath(home).Select(Resolved).Any(folder => Same(canonical, folder) || Inside(canonical, folder));
    }

    /// <summary>
    /// Ordinal and case-sensitive, so both sides must already be in canonical or resolved form.
    /// </summary>
    public static bool Same(string a, string b) => string.Equals(a, b, StringComparison.Ordinal);

    /// <summary>
    /// The parent gets a trailing slash so "/home/ab" is not inside "/home/a"; the length check
    /// keeps "/a/" from being inside "/a". Child "/a/b" with parent "/a" compares against "/a/":
    /// length 4 &gt; 3, prefix matches.
    /// </summary>
    public static bool Inside(string child, string parent) =>
        child.Length > (parent.EndsWith('/') ? parent : parent + "/").Length
        && child.StartsWith(parent.EndsWith('/') ? parent : parent + "/", StringComparison.Ordinal);

    public static string Trim(string full)
    {
        var trimmed = full.TrimEnd('/');
        // "/a/b/" becomes "/a/b"; a path of only slashes trims to empty and is kept as "/".
        return trimmed.Length == 0 && full.StartsWith('/') ? "/" : trimmed;
    }

    /// <summary>
    /// Whether folder <paramref name="root"/> can be opened, and why not when it cannot.
    /// Null means the folder can be read.
    /// </summary>
    public static string? SourceTrouble(string root)
    {
        try
        {
            var extended = LongPath.Extend(root);
            if (!Directory.Exists(extended)) return "not_found";
            using var children = Directory.EnumerateFileSystemEntries(extended, "*", Exact).GetEnumerator();
            // MoveNext forces the directory to actually be opened; its result is ignored, so an
            // empty folder still counts as readable.
            children.MoveNext();
            return null;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or System.Security.SecurityException)
        {
            return "unreadable";
        }
    }

    /// <summary>
    /// Whether the item at <paramref name="relativePath"/> is still under folder
    /// <paramref name="root"/>. Exact case, as everywhere in a backup. Unknown when the
    /// name cannot be matched exactly or the folder cannot be read.
    /// </summary>
    public static Presence Probe(string root, string relativePath)
    {
        ArgumentNullException.ThrowIfNull(relativePath);
        if (relativePath.Length == 0)
            return SourceTrouble(root) is null ? Presence.Present : Presence.Unknown;

        // Relative paths are split on backslashes; a forward slash stays part of the name.
        var split = relativePath.LastIndexOf('\\');
        var containerPath = split < 0 ? string.Empty : relativePath[..split];
        var name = split < 0 ? relativePath : relativePath[(split + 1)..];
        // The name is used as a search pattern, so wildcards would match other items; such names
        // are unknown instead.
        if (name.Length == 0 || name.Contains('*', StringComparison.Ordinal) || name.Contains('?', StringComparison.Ordinal))
            return Presence.Unknown;

        // A missing container means the item is gone too; an unknown one settles nothing.
        var container = Probe(root, containerPath);
        // Only a present container lets the search below run.
        if (container != Presence.Absent) { if (container == Presence.Unknown) return Presence.Unknown; }
        else return Presence.Absent;

        try
        {
            using var matches = Directory.EnumerateFileSystemEntries(LongPath.Under(root, containerPath), name, Exact).GetEnumerator();
            return matches.MoveNext() ? Presence.Present : Presence.Absent;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or System.Security.SecurityException)
        {
            return Presence.Unknown;
        }
    }

    /// <summary>
    /// Nothing is skipped by attribute, so hidden and system items are found; access errors throw
    /// and become unknown or unreadable instead of being passed over.
    /// </summary>
    private static readonly EnumerationOptions Exact = new()
    {
        AttributesToSkip = FileAttributes.None,
        IgnoreInaccessible = false,
        MatchCasing = MatchCasing.CaseSensitive,
        MatchType = MatchType.Simple,
        RecurseSubdirectories = false,
        ReturnSpecialDirectories = false,
    };
}

/// <summary>
/// The backup folders' source reader. No provider is connected here, so these hooks
/// do nothing.
/// </summary>
public sealed class BackupRoots : IDisposable
{
    public BackupRoots(Guid tenant, CloudFiles.FetchDispatcher fetches, string icon)
    {
        Tenant = tenant;
        Fetches = fetches;
        Icon = icon;
    }

    public Guid Tenant { get; }

    public CloudFiles.FetchDispatcher Fetches { get; }

    /// <summary>The icon the backup folders wear.</summary>
    public string Icon { get; }

    /// <summary>
    /// The placeholder implementation for files under <paramref name="folder"/>; none,
    /// while no provider is connected.
    /// </summary>
    public CloudFiles.IPlaceholders? For(string folder)
    {
        return null;
    }

    /// <summary>
    /// Retargets bindings to where each source folder is now; nothing to do while no
    /// provider is connected.
    /// </summary>
    public Task FollowAsync(IReadOnlyList<BackupFolder> folders) => Task.CompletedTask;

    public void Dispose()
    {
    }
}
