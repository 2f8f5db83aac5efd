using BrareRio.Core.Index;

namespace BrareRio.Linux.Engine;

/// <summary>
/// Names in one folder that differ only in case. This disk keeps them apart, the drive does not:
/// of such twins only the spelling the index has synced goes on, and every other one is refused,
/// with all that is under it. Built for one pass: each folder is listed once.
/// </summary>
public sealed class CaseTwins(LocalIndex index, DiskScanner scanner, SyncExclusions exclusions)
{
    /// <summary>Per folder, its names grouped without regard to case.</summary>
    private readonly Dictionary<string, ILookup<string, string>> _folders = new(StringComparer.Ordinal);

    /// <summary>A relative path as the page and the problems list show it.</summary>
    public static string Shown(string relativePath) => relativePath.Replace('\\', '/');

    /// <summary>
    /// The refused twin the path is, or lies under; null when nothing on its way is refused.
    /// The answer is the path itself when the path is the refused twin.
    /// </summary>
    public string? Refusing(string relativePath)
    {
        ArgumentNullException.ThrowIfNull(relativePath);
        var parent = string.Empty;
        foreach (var name in relativePath.Split('\\'))
        {
            var path = parent.Length == 0 ? name : parent + '\\' + name;
            var spellings = Names(parent)[name].ToList();
            // A twin is refused unless it is the very spelling the index holds synced.
            if (spellings.Count > 1 && !string.Equals(index.FindBySyncedPath(path)?.SyncedPath, path, StringComparison.Ordinal))
            {
                return path;
            }
            parent = path;
        }
        return null;
    }

    private ILookup<string, string> Names(string folder)
    {
        if (_folders.TryGetValue(folder, out var names)) return names;
        try
        {
            // The same names the scanner walks: excluded, linked and unsupported ones are not there.
            names = new DirectoryInfo(LongPath.Under(scanner.Root, folder)).EnumerateFileSystemInfos()
                .Where(entry => !exclusions.Excludes(entry.Name) && !DiskScanner.IsLink(entry) && !DiskScanner.Unsupported(entry.Name))
                .ToLookup(entry => entry.Name, entry => entry.Name, StringComparer.OrdinalIgnoreCase);
        }
        catch (Exception ex) when (ex is UnauthorizedAccessException or DirectoryNotFoundException or IOException)
        {
            names = Array.Empty<string>().ToLookup(name => name, StringComparer.OrdinalIgnoreCase);
        }
        return _folders[folder] = names;
    }
}
