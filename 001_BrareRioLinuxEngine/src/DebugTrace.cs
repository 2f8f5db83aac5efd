using System.Collections.Concurrent;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace BrareRio.Linux.Engine;

/// <summary>
/// A closed, flat file that gathers every record of a freeze's final second before the
/// proof is cut.
/// </summary>
/// <remarks>
/// <para>This is not a second journal. The journal keeps what has to be read back. Here one
/// line says where in the engine the program was, over and over.</para>
/// <para>Intentionally not a log framework, a level switch or a rotation library. It is a
/// file of a few megabytes a day that opens in any editor.</para>
/// <para>Every line passes through the same point as the journal before it is buffered,
/// so a secret meets this code, the disk and the collected file only in its neutral form.
/// Nothing is awaited. An unwritable disk loses the account, not the unit of work that
/// produced it.</para>
/// <para><see cref="Folder"/> is a folder of its own inside the journal's folder.</para>
/// </remarks>
public static partial class DebugTrace
{
    /// <summary>
    /// This prefix both names new files and is the only way Files and DayOf recognise old ones. A
    /// file under any other prefix is never listed or pruned.
    /// </summary>
    private const string Prefix = "miritia-drive-trace-";

    /// <summary>
    /// Five megabytes a day, and then the tail is not part of the proof.
    /// </summary>
    public const long MaxFileBytes = 5L * 1024 * 1024;

    /// <summary>Three proofs: written, there, and the one after that.</summary>
    public const int KeptDays = 3;

    /// <summary>What an e-mail address is replaced with.</summary>
    public const string Email = "[e-mail]";

    /// <summary>What a secret is replaced with.</summary>
    public const string Secret = "[secret]";

    /// <summary>A line never crosses the boundary. It gains this much and no more.</summary>
    private const int MaxLine = 1000;

    /// <summary>
    /// Hard bound on the buffer, because an unattended daemon can be called faster than it
    /// can be written.
    /// </summary>
    private const int MaxQueued = 20000;

    private static readonly ConcurrentQueue<(DateTimeOffset At, string Line)> Queued = new();
    private static readonly Lock Gate = new();
    private static string? _folder;
    private static Timer? _timer;
    private static int _armed;
    private static int _queued;
    private static int _hooked;
    private static DateOnly _pruned;
    private static string? _prunedIn;
    private static string? _full;

    /// <summary>
    /// The journal's folder's <c>trace</c> subfolder, unless it has been set to another one.
    /// </summary>
    public static string Folder
    {
        // With no override, the path is recomputed on every read, so it follows Journal.Folder.
        get => Volatile.Read(in _folder) ?? Path.Combine(Journal.Folder, "trace");
        internal set => Volatile.Write(ref _folder, value);
    }

    /// <summary>
    /// Buffers one line under a topic.
    ///
    /// <para>Nothing is awaited. The disk sees the line at most a second later, and
    /// <see cref="Flush"/> runs on the way out.</para>
    /// </summary>
    public static void Note(string topic, string line)
    {
        ArgumentNullException.ThrowIfNull(topic);
        // The slot is reserved before the line is built, so concurrent callers can never push the
        // count past MaxQueued. A line over the bound is dropped, not waited for.
        if (Interlocked.Increment(ref _queued) > MaxQueued)
        {
            Interlocked.Decrement(ref _queued);
            return;
        }

        // Scrubbing happens before the cut, because cutting first could split a secret so that no
        // pattern recognises the piece left behind. A long line ends up MaxLine characters plus
        // the ellipsis, which is three bytes in UTF-8.
        var clean = Clean(line);
        if (clean.Length > MaxLine) { clean = clean[..MaxLine] + "…"; }
        // The time is taken here, not at write time, so a line keeps the moment it was noted and
        // lands in that day's file. The topic is cleaned but not shortened.
        Queued.Enqueue((DateTimeOffset.Now, Clean(topic) + " " + clean));
        Arm();
    }

    /// <inheritdoc cref="Note(string,string)"/>
    public static void Note(string topic, Exception failure) => Note(topic, Journal.Describe(failure));

    /// <summary>Writes everything buffered in one pass, for the time the process leaves.</summary>
    public static void Flush()
    {
        // Append's static fields _pruned, _prunedIn and _full have no lock of their own. This lock
        // keeps the timer's flush and the exit flush from touching them at once.
        lock (Gate)
        {
            var batch = new List<(DateTimeOffset At, string Line)>();
            while (Queued.TryDequeue(out var line))
            {
                Interlocked.Decrement(ref _queued);
                batch.Add(line);
            }
            var folder = Folder;
            // A batch straddling local midnight splits, so a line noted at 23:59:59.900 and one at
            // 00:00:00.200 go to two files.
            foreach (var day in batch.GroupBy(l => DateOnly.FromDateTime(l.At.LocalDateTime)))
            {
                Append(folder, day.Key, day);
            }
        }
    }

    /// <summary>The files of the kept days up to today, oldest first.</summary>
    public static IReadOnlyList<string> Recent(DateOnly today)
    {
        // With KeptDays at 3, oldest is today minus two days, so at most three files are returned.
        // Files dated after today are left out.
        var oldest = today.AddDays(-(KeptDays - 1));
        var files = new List<string>();
        files.AddRange(Files().Where(file =>
        {
            var day = DayOf(file);
            return day is not null && day >= oldest && day <= today;
        }));
        return files;
    }

    /// <summary>The text as it will stand when found again.</summary>
    public static string Clean(string line)
    {
        // Order matters. Bearer runs before the name=value rule, because "authorization: Bearer
        // abc" would otherwise lose only the word Bearer and keep abc. The lookaheads skip an
        // existing placeholder, so cleaning an already cleaned line changes nothing.
        var cleaned = Journal.Scrub(line);
        cleaned = EmailLike().Replace(cleaned, Email);
        cleaned = BearerLike().Replace(cleaned, "${name} " + Secret);
        cleaned = JwtLike().Replace(cleaned, Secret);
        return SecretLike().Replace(cleaned, "${name}=" + Secret);
    }

    /// <summary>Whether a line holds what the line itself promised not to.</summary>
    public static bool LooksPrivate(string line) =>
        Journal.LooksLikePath(line) || EmailLike().IsMatch(line) || BearerLike().IsMatch(line)
        || JwtLike().IsMatch(line) || SecretLike().IsMatch(line);

    /// <summary>Flushes at the end of a second's work, and once more as the process leaves.</summary>
    private static void Arm()
    {
        // Only the first Note of a quiet period arms the timer, and the rest return at once.
        if (Interlocked.Exchange(ref _armed, 1) != 0) { return; }
        if (Interlocked.Exchange(ref _hooked, 1) == 0)
        {
            AppDomain.CurrentDomain.ProcessExit += (_, _) => Flush();
        }
        lock (Gate)
        {
            _timer ??= new Timer(_ =>
            {
                // This is cleared before flushing, so a line noted during this flush arms a new
                // second instead of waiting for the exit.
                Volatile.Write(ref _armed, 0);
                Flush();
            });
            _timer.Change(TimeSpan.FromSeconds(1), Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>
    /// Adds these lines to the day's file, up to <see cref="MaxFileBytes"/>.
    ///
    /// <para>Every failure is the record it could not keep rather than a reason to take the
    /// unit of work that produced it down.</para>
    /// </summary>
    internal static void Append(string folder, DateOnly day, IEnumerable<(DateTimeOffset At, string Line)> lines)
    {
        try
        {
            Directory.CreateDirectory(folder);
            // Pruning runs once per day and folder, on the first write of that day. Pointing
            // Folder elsewhere prunes the new folder too.
            if (_pruned != day || !string.Equals(_prunedIn, folder, StringComparison.Ordinal))
            {
                Prune(folder, day);
                _pruned = day;
                _prunedIn = folder;
            }
            var file = Path.Combine(folder, Prefix + day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".log");
            // The size already on disk is the starting point, so the daily cap holds across
            // flushes and restarts.
            var size = File.Exists(file) ? new FileInfo(file).Length : 0L;
            var text = new StringBuilder();
            foreach (var (at, line) in lines)
            {
                var entry = at.LocalDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + line + Environment.NewLine;
                // The cap is counted in UTF-8 bytes, not characters.
                var bytes = Encoding.UTF8.GetByteCount(entry);
                if (size + bytes > MaxFileBytes)
                {
                    var marker = folder + "|" + day.ToString("O", CultureInfo.InvariantCulture);
                    // The full-day notice is written once per folder and day while this process
                    // runs, and it may take the file slightly past MaxFileBytes. The rest of the
                    // batch is discarded, since it was already dequeued.
                    if (string.Equals(_full, marker, StringComparison.Ordinal))
                    {
                        break;
                    }
                    _full = marker;
                    text.Append(at.LocalDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture))
                        .Append(" trace pleine, la suite du jour est perdue").Append(Environment.NewLine);
                    break;
                }
                size += bytes;
                text.Append(entry);
            }
            if (text.Length > 0) { File.AppendAllText(file, text.ToString()); }
        }
        catch (Exception failure) when (failure is IOException or UnauthorizedAccessException)
        {
        }
    }

    /// <summary>Keeps today and the days before it, removes what is left.</summary>
    private static void Prune(string folder, DateOnly today)
    {
        var oldest = today.AddDays(-(KeptDays - 1));
        foreach (var file in Files(folder))
        {
            var day = DayOf(file);
            // Names that do not parse as a day are never deleted, and neither are today's or later
            // files.
            if (day is null || day >= oldest) { continue; }
            try { File.Delete(file); }
            catch (Exception failure) when (failure is IOException or UnauthorizedAccessException) { }
        }
    }

    internal static IReadOnlyList<string> Files(string? folder = null)
    {
        try
        {
            folder ??= Folder;
            if (!Directory.Exists(folder)) { return []; }
            var files = new List<string>();
            // Dates are zero-padded yyyy-MM-dd, so ordinal name order is day order. Recent's
            // oldest-first result depends on it.
            files.AddRange(Directory.EnumerateFiles(folder, Prefix + "*.log").Order(StringComparer.Ordinal));
            return files;
        }
        catch (Exception failure) when (failure is IOException or UnauthorizedAccessException)
        {
            return [];
        }
    }

    private static DateOnly? DayOf(string file)
    {
        var stem = Path.GetFileNameWithoutExtension(file);
        return stem.StartsWith(Prefix, StringComparison.Ordinal)
            && DateOnly.TryParseExact(stem[Prefix.Length..], "yyyy-MM-dd",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) ? day : null;
    }

    [GeneratedRegex(@"[A-Za-z0-9._%+\-]+@[A-Za-z0-9.\-]+\.[A-Za-z]{2,}", RegexOptions.CultureInvariant)]
    private static partial Regex EmailLike();

    [GeneratedRegex(@"(?<name>\b(?:Bearer|Basic))\s+(?!\[secret\])\S+", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
    private static partial Regex BearerLike();

    /// <summary>
    /// There are three dot-separated segments, and the last may be empty, so a token without a
    /// signature still matches.
    /// </summary>
    [GeneratedRegex(@"\beyJ[A-Za-z0-9_\-]{6,}\.[A-Za-z0-9_\-]{6,}\.[A-Za-z0-9_\-]*", RegexOptions.CultureInvariant)]
    private static partial Regex JwtLike();

    /// <summary>
    /// A value ends at whitespace, &amp;, ; or comma, so each pair in a query string or cookie list
    /// is replaced on its own. The separator becomes "=" in the output.
    /// </summary>
    [GeneratedRegex(@"(?<name>\b(?:access_token|refresh_token|id_token|token|code_verifier|client_secret|password|secret|cookie|set-cookie|authorization|api_key))\s*[=:]\s*(?!\[secret\])[^\s&;,]+", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
    private static partial Regex SecretLike();
}
