using System.Diagnostics.CodeAnalysis;
using System.IO.Enumeration;

namespace BrareRio.Linux.Engine;

/// <summary>
/// Recognises the names that are never to pass through to the server.
/// </summary>
/// <remarks>
/// <para>
/// Patterns use <c>*</c> for any run of characters and <c>?</c> for one
/// character, matched case-insensitively against a name.
/// </para>
/// <para>
/// This type matches with <c>FileSystemName.MatchesSimpleExpression</c>,
/// not <c>MatchesWin32Expression</c>: in the Win32 form a <c>*</c>
/// followed by a period also matches names without that extension, so
/// <c>*.temp</c> would match a file called <c>temp</c>.
/// </para>
/// </remarks>
public sealed class SyncExclusions
{
    /// <summary>
    /// Use swaps in a whole new array and never edits one, so each Excludes loop sees a single set.
    /// </summary>
    private volatile string[] _patterns;

    /// <summary>
    /// Patterns given here are taken as they are, without the defaults; only null falls back to
    /// Default.
    /// </summary>
    public SyncExclusions(IEnumerable<string>? patterns = null) =>
        _patterns = (patterns ?? Default).ToArray();

    /// <summary>
    /// The default patterns followed by <paramref name="userPatterns"/>: the
    /// built-ins the user always keeps, with their own additions after them.
    /// </summary>
    public static SyncExclusions With(IEnumerable<string> userPatterns) =>
        new SyncExclusions(Combine(userPatterns));

    /// <summary>
    /// Replaces the patterns, for every thread reading them from now on.
    /// </summary>
    public void Use(IEnumerable<string> userPatterns) =>
        _patterns = Combine(userPatterns);

    /// <summary>
    /// An independent set answering to exactly what this one answers to now,
    /// unaffected by later calls to <see cref="Use"/>.
    /// </summary>
    public SyncExclusions Snapshot() => new(_patterns);

    private static string[] Combine(IEnumerable<string> userPatterns)
    {
        // Unlike the constructor, this refuses null rather than treating it as the defaults.
        ArgumentNullException.ThrowIfNull(userPatterns);
        // Distinct keeps the first of any case-insensitive duplicates, so a user's "*.TMP" drops
        // in favour of the built-in "*.tmp".
        return Default
            .Concat(userPatterns)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    /// <summary>
    /// The patterns matched.
    /// </summary>
    public IReadOnlyList<string> Patterns => _patterns;

    public static IReadOnlyList<string> Default { get; } =
    [
        // Office locks, stray downloads
        "~$*", "*.tmp", "*.temp", "*.crdownload", "*.partial", "*.part",
        // Sharing locks
        ".~lock.*",
        // Windows metadata
        "Thumbs.db", "desktop.ini", "$RECYCLE.BIN", "System Volume Information",
        // KDE and GNOME saves, editor backups and swap files
        ".goutputstream-*", "*~", ".*.swp", ".*.swx", ".directory",
        // Desktop trash
        ".Trash-*",
        // NFS and FUSE leftovers, interrupted applies
        ".nfs*", ".fuse_hidden*", ".miritia-partial",
    ];

    /// <summary>
    /// The whole name must match: "*.tmp" matches "a.tmp" but not "a.tmp.bak".
    /// </summary>
    public bool Excludes(string name)
    {
        ArgumentNullException.ThrowIfNull(name);
        foreach (string pattern in _patterns)
            if (FileSystemName.MatchesSimpleExpression(pattern.AsSpan(), name.AsSpan()))
                return true;
        return false;
    }

    /// <summary>
    /// Whether any component of a backslash-separated relative path is
    /// excluded.
    /// </summary>
    public bool ExcludesPath(string relativePath)
    {
        ArgumentNullException.ThrowIfNull(relativePath);
        // Only a backslash separates components. Empty pieces from leading, trailing or doubled
        // separators are skipped, so "\docs\~$a.docx" is excluded through "~$a.docx".
        foreach (Range part in relativePath.AsSpan().Split('\\'))
            if (relativePath[part].Length > 0 && Excludes(relativePath[part]))
                return true;
        return false;
    }
}
