namespace BrareRio.Linux.Engine;

/// <summary>Relative paths asked for from outside, resolved under the sync root.</summary>
public static class RootPaths
{
    /// <summary>
    /// The full path of <paramref name="relative"/> (either separator) under <paramref name="root"/>;
    /// false for a rooted path, or one that leaves the root or names the root itself.
    /// </summary>
    public static bool TryResolve(string root, string relative, out string full)
    {
        ArgumentException.ThrowIfNullOrEmpty(root);
        ArgumentNullException.ThrowIfNull(relative);
        full = string.Empty;
        var path = relative.Replace('\\', '/');
        if (path.Length == 0 || path.Contains('\0') || Path.IsPathRooted(path)) return false;
        var fullRoot = Path.TrimEndingDirectorySeparator(Path.GetFullPath(root));
        var candidate = Path.TrimEndingDirectorySeparator(Path.GetFullPath(Path.Combine(fullRoot, path)));
        // The separator stops a sibling from matching: "/a/root" must not take "/a/rootx".
        if (!candidate.StartsWith(fullRoot + '/', StringComparison.Ordinal)) return false;
        full = candidate;
        return true;
    }
}
