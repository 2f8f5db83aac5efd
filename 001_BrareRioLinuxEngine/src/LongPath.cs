namespace BrareRio.Linux.Engine;

using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

/// <summary>
/// How a path has to be arranged before the .NET filesystem API is used with it.
/// Returning a string rather than a path type is the point: every retry loop can
/// rewrite its own copy instead of all of them sharing one.
/// </summary>
public static class LongPath
{
    /// <summary>The longest path, in bytes, that is handled comfortably.</summary>
    public const int ComfortableLimit = 4095;

    /// <summary>
    /// The last fully-qualified root resolved, held as the root as given and the root with
    /// a trailing separator, which is what confirms a path stays underneath.
    /// </summary>
    private static CachedRoot? _cachedRoot;

    /// <summary>The path made absolute.</summary>
    public static string Extend(string path)
    {
        // A relative path resolves against the process's current directory, so the same input can
        // give different results over time.
        ArgumentException.ThrowIfNullOrEmpty(path);
        return Path.GetFullPath(path);
    }

    /// <summary>
    /// Returned as given: there is no extended length form here to strip.
    /// </summary>
    public static string Shorten(string path)
    {
        ArgumentNullException.ThrowIfNull(path);
        return path;
    }

    /// <summary>
    /// Whether this path is longer than the comfortable limit.
    /// </summary>
    /// <remarks>
    /// Bytes, not characters: a name can take several bytes per character in some scripts.
    /// </remarks>
    public static bool IsBeyondComfortableLimit(string path)
    {
        ArgumentNullException.ThrowIfNull(path);
        return Encoding.UTF8.GetByteCount(path) > ComfortableLimit;
    }

    public static bool IsBeyondComfortableLimit(string root, string relativePath)
    {
        ArgumentNullException.ThrowIfNull(root);
        ArgumentNullException.ThrowIfNull(relativePath);
        // The 1 is the '/' that joins them. The root is trimmed so "/home/u/" and "/home/u" both
        // count as 7 bytes. With "a.txt" that makes 7 + 1 + 5 = 13.
        return Encoding.UTF8.GetByteCount(root.TrimEnd('/')) + 1 + Encoding.UTF8.GetByteCount(relativePath) > ComfortableLimit;
    }

    /// <summary>
    /// A relative path arranged under the folder it is joined to, raising if that join would
    /// come out anywhere else.
    /// </summary>
    /// <remarks>
    /// A rooted path, a drive-letter path, a null character or a traversal that leaves the
    /// folder are all refused.
    /// </remarks>
    public static string Under(string root, string relativePath)
    {
        ArgumentException.ThrowIfNullOrEmpty(root);
        ArgumentNullException.ThrowIfNull(relativePath);
        // An empty relative path means the root itself and skips the containment check.
        if (relativePath.Length == 0)
        {
            return Extend(root);
        }

        if (relativePath.Contains('\0', StringComparison.Ordinal))
        {
            throw new PathOutsideRootException();
        }

        // Backslashes become separators so "..\\x" is checked as "../x" instead of passing as a
        // single odd name.
        string normal = relativePath.Replace('\\', '/');
        // A drive-letter path such as "C:x" is not rooted on Linux, so it is refused explicitly.
        if (Path.IsPathRooted(normal) || normal.Length >= 2 && normal[1] == ':' && char.IsAsciiLetter(normal[0]))
        {
            throw new PathOutsideRootException();
        }

        string inside = Inside(root);
        string resolved = Path.GetFullPath(Path.Combine(inside, normal));
        // The comparison is against the root plus its separator, so "/data/rootx" does not pass as
        // under "/data/root". It is case-sensitive.
        if (!resolved.StartsWith(inside, StringComparison.Ordinal))
        {
            throw new PathOutsideRootException();
        }

        return resolved;
    }

    /// <summary>
    /// The root with a trailing separator, held for the last fully-qualified root so the
    /// steady state allocates nothing per call.
    /// </summary>
    /// <remarks>
    /// A relative root is never the same resolution on two calls, so it is recomputed
    /// rather than cached.
    /// </remarks>
    private static string Inside(string root)
    {
        // The cache is a single reference swapped whole, so a reader sees either the old or the
        // new pair. A lost race only costs a recompute.
        CachedRoot? held = Volatile.Read(ref _cachedRoot);
        // The cache is keyed by the root string exactly as given, so "/a" and "/a/" replace each
        // other rather than sharing an entry.
        if (held is not null && string.Equals(held.Root, root, StringComparison.Ordinal))
        {
            return held.Inside;
        }

        string trimmed = Path.TrimEndingDirectorySeparator(Path.GetFullPath(root));
        // TrimEndingDirectorySeparator leaves "/" alone, so the filesystem root stays "/" rather
        // than becoming "//".
        string inside = trimmed.EndsWith('/') ? trimmed : trimmed + "/";
        if (Path.IsPathFullyQualified(root))
        {
            Volatile.Write(ref _cachedRoot, new CachedRoot(root, inside));
        }

        return inside;
    }

    private sealed record CachedRoot(string Root, string Inside);
}

/// <summary>
/// A joined path that did not stay under the folder it was joined to.
/// </summary>
/// <remarks>
/// IOException rather than ArgumentException, so a handler written for IOException
/// catches it and skips the path rather than failing the walk.
/// </remarks>
public sealed class PathOutsideRootException : IOException
{
    public PathOutsideRootException()
        : base("the path does not stay under the folder it was joined to")
    {
    }

    public PathOutsideRootException(string message)
        : base(message)
    {
    }

    public PathOutsideRootException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
