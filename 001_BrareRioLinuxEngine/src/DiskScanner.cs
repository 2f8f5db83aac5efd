using System.IO;
using BrareRio.Core.Engine;

namespace BrareRio.Linux.Engine
{
    /// <summary>
    /// Walks the sync root and yields the DiskItem view of it. Links, excluded names and names sync cannot carry are left out.
    /// </summary>
    public sealed class DiskScanner
    {
        // A placeholder: its content is not local, and reading one recalls it.
        private const FileAttributes RecallOnDataAccess = (FileAttributes)0x0040_0000;

        private readonly SyncExclusions _exclusions;

        public DiskScanner(string root, SyncExclusions? exclusions = null)
        {
            _exclusions = exclusions ?? new SyncExclusions();
            Root = Path.GetFullPath(root);
        }

        public string Root { get; }
        public SyncExclusions Exclusions => _exclusions;

        public IEnumerable<DiskItem> Scan(
            ICollection<string>? unreadable = null,
            CancellationToken cancellationToken = default) => Scan(unreadable, null, cancellationToken);

        /// <param name="rules">The exclusions for this scan; null uses what the scanner was built with.</param>
        public IEnumerable<DiskItem> Scan(
            ICollection<string>? unreadable,
            SyncExclusions? rules,
            CancellationToken cancellationToken = default) => Scan(unreadable, rules, null, cancellationToken);

        /// <param name="refused">Entries the disk holds but sync cannot express: a backslash in the name,
        /// or a name that did not decode (U+FFFD). They are reported rather than indexed.
        /// null for a caller not reporting them.</param>
        public IEnumerable<DiskItem> Scan(
            ICollection<string>? unreadable,
            SyncExclusions? rules,
            ICollection<RefusedName>? refused,
            CancellationToken cancellationToken = default)
        {
            // A per-scan rule set replaces the scanner's own for this walk only; null falls back
            // to the exclusions given at construction.
            var exclusions = rules ?? _exclusions;
            var queue = new Queue<string>();
            // Breadth-first walk: the empty relative path is the root, and each directory found is
            // queued behind the ones already waiting.
            queue.Enqueue(string.Empty);
            while (queue.Count > 0)
            {
                cancellationToken.ThrowIfCancellationRequested();
                var relative = queue.Dequeue();
                IList<FileSystemInfo> entries;
                // The listing is materialised inside the try so enumeration failures are caught
                // here; a yield cannot sit inside a try that has a catch.
                try { entries = new DirectoryInfo(LongPath.Under(Root, relative)).EnumerateFileSystemInfos().ToList(); }
                catch (Exception ex) when (ex is UnauthorizedAccessException or DirectoryNotFoundException or IOException)
                {
                    // An unreadable directory is recorded and skipped with its whole subtree, and
                    // the walk goes on with the rest.
                    unreadable?.Add(relative);
                    continue;
                }
                foreach (var entry in entries)
                {
                    // Exclusion goes by name alone and comes first, so an excluded directory is
                    // never queued and nothing beneath it is visited.
                    if (exclusions.Excludes(entry.Name)) continue;
                    // Linked directories are never queued, so the walk does not follow links.
                    if (IsLink(entry)) continue; // links are not represented
                    // The refused path is built from what CaseTwins.Shown gives for the parent,
                    // joined with '/', or is the bare name when that is empty.
                    if (Unsupported(entry.Name)) { refused?.Add(new RefusedName(CaseTwins.Shown(relative) is { Length: > 0 } shown ? shown + "/" + entry.Name : entry.Name, "name_unsupported")); continue; }
                    // For example, relative "a\b" and entry "c.txt" give "a\b\c.txt"; at the root
                    // the path is just "c.txt".
                    var path = relative.Length == 0 ? entry.Name : relative + '\\' + entry.Name;
                    switch (entry)
                    {
                        case DirectoryInfo:
                            // Every directory is yielded before any of its children, because
                            // children are only listed after it leaves the queue.
                            queue.Enqueue(path);
                            yield return new DiskItem { Path = path, IsDirectory = true, MTime = entry.LastWriteTimeUtc };
                            break;
                        case FileInfo file:
                            yield return new DiskItem
                            {
                                Path = path, IsDirectory = false, Size = file.Length,
                                MTime = file.LastWriteTimeUtc, OnDisk = Hydrated(file.Attributes),
                            };
                            break;
                    }
                }
            }
        }

        /// <summary>One entry's state.
        ///     null when nothing is there, or what is there is excluded or a link.</summary>
        public DiskItem? Inspect(string relativePath)
        {
            ArgumentNullException.ThrowIfNull(relativePath);
            // Here the whole path is tested against the constructor's exclusions, not a per-scan
            // rule set.
            if (_exclusions.ExcludesPath(relativePath)) return null;
            try
            {
                var full = LongPath.Under(Root, relativePath);
                var directory = new DirectoryInfo(full);
                // The directory test comes first, so a path that is a directory is never reported
                // as a file.
                if (directory.Exists)
                    return IsLink(directory) ? null : new DiskItem { Path = relativePath, IsDirectory = true, MTime = directory.LastWriteTimeUtc };
                var file = new FileInfo(full);
                return !file.Exists || IsLink(file)
                    ? null : new DiskItem { Path = relativePath, IsDirectory = false, Size = file.Length, MTime = file.LastWriteTimeUtc, OnDisk = Hydrated(file.Attributes) };
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException or IOException) { return null; }
        }

        /// <summary>Whether something answers at the path. Only a not-found answer frees it;
        ///     every other outcome keeps it held.</summary>
        public bool Occupied(string relativePath)
        {
            ArgumentNullException.ThrowIfNull(relativePath);
            // GetAttributes answers for files and directories alike, so one call covers both.
            try { File.GetAttributes(LongPath.Under(Root, relativePath)); return true; }
            catch (Exception ex) when (ex is FileNotFoundException or DirectoryNotFoundException) { return false; }
            // An answer that is not "absent" keeps the name held.
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException) { return true; }
        }

        /// <summary>Is the root answering?</summary>
        public bool RootPresent()
        {
            try { return Directory.Exists(LongPath.Under(Root, string.Empty)); }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
            {
                return false;
            }
        }

        /// <summary>
        /// Content counts as local only when neither the recall-on-access flag nor Offline is set.
        /// </summary>
        private static bool Hydrated(FileAttributes attributes) => (attributes & (
            RecallOnDataAccess | FileAttributes.Offline)) == 0;

        /// <summary>A link: an entry with the reparse flag and a link target.</summary>
        public static bool IsLink(FileSystemInfo item)
        {
            ArgumentNullException.ThrowIfNull(item);
            // The reparse flag alone is not enough: a reparse point without a link target is kept
            // as an ordinary entry.
            return item.Attributes.HasFlag(FileAttributes.ReparsePoint) && item.LinkTarget != null;
        }

        /// <summary>A name sync cannot carry: one with a backslash, or one holding U+FFFD from a name that did not decode.</summary>
        public static bool Unsupported(string name)
        {
            ArgumentNullException.ThrowIfNull(name);
            return name.Contains('\\') || name.Contains('�');
        }

        /// <summary>A path's identity, <see cref="WindowsFileId"/>'s string form.</summary>
        /// <returns>Null for a path outside the root.</returns>
        public string? IdentityOf(string relativePath)
        {
            // Only a path outside the root becomes null; any other failure from the read reaches
            // the caller.
            try { return WindowsFileId.Read(LongPath.Under(Root, relativePath)); }
            catch (PathOutsideRootException) { return null; }
        }

        /// <summary>An absolute local path as a relative sync path, or null when it is not under the root or holds an unsupported name.</summary>
        public string? Relativise(string fullPath)
        {
            ArgumentNullException.ThrowIfNull(fullPath);
            // Shortening the long-path form lets the result compare against the root string.
            var candidate = Path.TrimEndingDirectorySeparator(LongPath.Shorten(Path.GetFullPath(fullPath)));
            var root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(Root));
            // The root itself maps to the empty relative path.
            if (candidate.Equals(root, StringComparison.Ordinal)) return string.Empty;
            // The trailing separator stops a sibling from matching: root "/sync/root" must not
            // claim "/sync/rootx/a".
            var prefix = root.EndsWith('/') ? root : root + '/';
            if (!candidate.StartsWith(prefix, StringComparison.Ordinal)) return null;
            var relative = candidate[prefix.Length..];
            // For example, "/sync/root/a/b.txt" becomes "a\b.txt"; one unsupported segment
            // anywhere makes the whole path null.
            return relative.Split('/').Any(Unsupported) ? null : relative.Replace('/', '\\');
        }
    }
}
