using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace BrareRio.Linux.Engine;

/// <summary>
/// The machine as it is, for a support request: the distribution, the graphical session, whether the build runs in a
/// Flatpak sandbox, and the headroom the inotify watches have left.
/// </summary>
public static partial class LinuxFacts
{
    /// <summary>
    /// The distribution and its version, from the os-release file. Under Flatpak the host's copy is read first,
    /// because the machine underneath the sandbox is the one that matters.
    /// </summary>
    public static (string? Id, string? Version) Distribution()
    {
        // The files are tried in order and the first that yields any pair wins, even when it lacks
        // ID or VERSION_ID. A missing or unreadable file falls through to the next.
        foreach (var file in ReleaseFiles)
        {
            var pairs = ReadPairs(file);

            if (pairs.Count > 0)
                return (Plain(pairs.GetValueOrDefault("ID")), Plain(pairs.GetValueOrDefault("VERSION_ID")));
        }

        return (null, null);
    }

    /// <summary>The kernel release.</summary>
    public static string? Kernel() => Plain(ReadFirstLine("/proc/sys/kernel/osrelease"));

    /// <summary>The desktop environment of the graphical session.</summary>
    public static string? Desktop() => Plain(Environment.GetEnvironmentVariable("XDG_CURRENT_DESKTOP"));

    /// <summary>The transport of the graphical session underneath it, X11 or Wayland.</summary>
    public static string? Session() => Plain(Environment.GetEnvironmentVariable("XDG_SESSION_TYPE"));

    /// <summary>
    /// How this build was packaged: Flathub when running inside Flatpak, otherwise native for a production build and
    /// dev for anything else.
    /// </summary>
    public static string Packaging() => File.Exists("/.flatpak-info") ? "flathub"
        : Installation.Current.Channel == ClientChannel.Production ? "native"
        : "dev";

    /// <summary>
    /// The Flatpak runtime and Flatpak version the process runs under, or nothing outside a sandbox.
    /// </summary>
    public static (string? Runtime, string? Build) Sandbox()
    {
        // Outside Flatpak the file is absent and the dictionary empty, so both parts come back
        // null.
        var info = ReadPairs("/.flatpak-info");
        var runtime = info.GetValueOrDefault("runtime");
        // The runtime value is split on '/', the literal "runtime" segment dropped and the rest
        // joined with spaces, so "runtime/a/b/c" reads "a b c"; if nothing is left the result is
        // null.
        return (runtime is null ? null : string.Join(' ', runtime.Split('/', StringSplitOptions.RemoveEmptyEntries)
            .Select(Plain).OfType<string>().Where(part => part != "runtime")) is { Length: > 0 } shown ? shown : null,
            Plain(info.GetValueOrDefault("flatpak-version")));
    }

    /// <summary>
    /// The inotify limits the kernel sets, and the watches this process holds, counted from the description of every
    /// inotify descriptor it has open.
    /// </summary>
    public static (long? MaxWatches, long? MaxInstances, long Watches) Inotify()
    {
        var own = 0L;

        try
        {
            // Each link in /proc/self/fd names what the descriptor points at, and inotify
            // descriptors show as an anonymous inode. A descriptor closed between listing and
            // reading throws and is skipped.
            foreach (var entry in Directory.EnumerateFileSystemEntries("/proc/self/fd"))
            {
                string target;

                try
                {
                    target = new FileInfo(entry).LinkTarget ?? string.Empty;
                }
                catch (Exception exception) when (exception is IOException or UnauthorizedAccessException) { continue; }

                if (target != "anon_inode:inotify")
                    continue;

                var info = Path.Combine("/proc/self/fdinfo", Path.GetFileName(entry));

                try
                {
                    // Every watch held on a descriptor appears as one "inotify wd:" line in its
                    // fdinfo, so the line count is the watch count.
                    own += File.ReadLines(info).Count(line => line.StartsWith("inotify wd:", StringComparison.Ordinal));
                }
                catch (Exception exception) when (exception is IOException or UnauthorizedAccessException) { }
            }
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException) { }

        // The limits come back null when the files are missing or hold anything but a bare
        // unsigned number.
        return (Number(ReadFirstLine("/proc/sys/fs/inotify/max_user_watches")),
            Number(ReadFirstLine("/proc/sys/fs/inotify/max_user_instances")), own);
    }

    /// <summary>
    /// The file system the synced folder sits on, whether it reports a file identity, and the free space in gibibytes
    /// on the mount that holds it. Nothing is reported for a folder that does not exist.
    /// </summary>
    public static (string? FileSystem, bool? Identity, long? FreeGibibytes) Folder(string root)
    {
        ArgumentException.ThrowIfNullOrEmpty(root);

        if (!Directory.Exists(root))
            return (null, null, null);

        long? free = null;

        try
        {
            var mount = FileSystems.MountPointOf(root);

            if (mount is not null)
                free = new DriveInfo(mount).AvailableFreeSpace / (1024 * 1024 * 1024);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or ArgumentException) { }

        var id = WindowsFileId.Read(root);

        // An identity ending in sixteen zeros counts as none. When no identity can be read at all,
        // the answer is null.
        return (FileSystems.KindOf(root), id is null ? null : !id.EndsWith(new string('0', 16), StringComparison.Ordinal),
            free);
    }

    /// <summary>
    /// How long the process has been running.
    /// </summary>
    public static TimeSpan Uptime()
    {
        using var process = System.Diagnostics.Process.GetCurrentProcess();
        return DateTime.Now - process.StartTime;
    }

    /// <summary>
    /// The opening line of a support request: version, packaging, distribution, kernel, architecture, desktop session,
    /// runtime and, inside a sandbox, the Flatpak runtime.
    /// </summary>
    public static string StartLine()
    {
        var (os, osVersion) = Distribution();
        var (sandbox, flatpak) = Sandbox();

        // Invariant culture formats the numbers the same way on every locale. The runtime part
        // appears only inside a sandbox.
        return string.Create(System.Globalization.CultureInfo.InvariantCulture, $"version {AppVersion.Current} canal {Packaging()} système {os ?? "?"} {osVersion ?? "?"} noyau {Kernel() ?? "?"} {RuntimeInformation.OSArchitecture.ToString().ToLowerInvariant()} bureau {Desktop() ?? "?"} session {Session() ?? "?"} .NET {Environment.Version}{(sandbox is null ? string.Empty : $" runtime {sandbox} flatpak {flatpak ?? "?"}")}");
    }

    /// <summary>
    /// The host's copy, present only inside Flatpak, must come before the sandbox's own.
    /// </summary>
    private static readonly string[] ReleaseFiles = ["/run/host/os-release", "/etc/os-release", "/usr/lib/os-release"];

    internal static string? Plain(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return null;

        // Whitespace and surrounding quotes go first, then every character outside letters, digits
        // and ._-:+ is dropped, so "x y" becomes "xy". The result is capped at 64 characters and
        // is null when empty.
        var text = NotPlain().Replace(value.Trim().Trim('"', '\''), string.Empty);

        return text.Length == 0 ? null : text.Length > 64 ? text[..64] : text;
    }

    /// <summary>
    /// NumberStyles.None rejects signs, spaces and separators, so " 8192" or "-1" give null.
    /// </summary>
    private static long? Number(string? value) => long.TryParse(value, System.Globalization.NumberStyles.None,
        System.Globalization.CultureInfo.InvariantCulture, out var number) ? number : null;

    private static string? ReadFirstLine(string file)
    {
        try
        {
            return File.Exists(file) ? File.ReadLines(file).FirstOrDefault() : null;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException) { return null; }
    }

    private static Dictionary<string, string> ReadPairs(string file)
    {
        var pairs = new Dictionary<string, string>(StringComparer.Ordinal);

        try
        {
            if (!File.Exists(file))
                return pairs;

            // Only the first 200 lines are read. Lines starting with '#' or '=' are skipped. The
            // first occurrence of a key wins. Keys are trimmed, and values are kept raw for Plain
            // to clean.
            foreach (var raw in File.ReadLines(file).Take(200))
            {
                var equals = raw.IndexOf('=', StringComparison.Ordinal);

                if (equals > 0 && !raw.StartsWith('#'))
                    pairs.TryAdd(raw[..equals].Trim(), raw[(equals + 1)..]);
            }
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            // A read that fails midway returns nothing rather than a partial set, so Distribution
            // moves on to the next file.
            pairs.Clear();
        }

        return pairs;
    }

    [GeneratedRegex("[^A-Za-z0-9._\\-:+]", RegexOptions.CultureInvariant)]
    private static partial Regex NotPlain();
}
