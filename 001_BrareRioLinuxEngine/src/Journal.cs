using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace BrareRio.Linux.Engine;

/// <summary>
/// Les journaux d'un poste: un fichier par jour, gardés sept jours, où tout ce qui
/// ressemble à un chemin est masqué avant d'être écrit.
/// </summary>
/// <remarks>
/// Le moteur et le client écrivent tous deux: le fichier n'est jamais gardé ouvert, il est
/// ouvert au plus juste à chaque ligne.
/// </remarks>
public static partial class Journal
{
    /// <summary>Les journaux vieux de plus de ce nombre de jours partent à l'élagage.</summary>
    public const int KeptDays = 7;

    /// <summary>Un journal au plus à ce poids: la suite de la journée est perdue plutôt que fatale.</summary>
    public const long MaxFileBytes = 1024 * 1024;

    /// <summary>Ce qui remplace tout ce qui ressemble à un chemin.</summary>
    public const string Scrubbed = "[chemin]";

    /// <summary>Le début du nom de chaque journal.</summary>
    private const string Prefix = "miritia-drive-";

    /// <summary>Le nombre de cadres de pile gardés pour une erreur.</summary>
    private const int Frames = 6;

    /// <summary>Ce qu'une ligne pèse au plus avant les points de suspension.</summary>
    private const int MaxLine = 2000;

    /// <summary>Le verrou des écritures, de l'élagage et du dossier.</summary>
    private static readonly Lock Gate = new();

    /// <summary>Le dossier des journaux; par défaut celui de l'installation.</summary>
    private static string? _folder;

    /// <summary>Le dernier jour élagué — l'élagage se fait une fois par jour, pas à chaque ligne.</summary>
    private static DateOnly _pruned;

    /// <summary>Le dernier jour dont le journal a atteint sa taille maximale.</summary>
    private static DateOnly _full;

    public static string Folder
    {
        get
        {
            using (Gate.EnterScope())
            {
                // The first read fixes the folder for the process unless the setter changes it.
                return _folder ??= Installation.Current.LogFolder;
            }
        }
        internal set
        {
            using (Gate.EnterScope())
            {
                _folder = value;
                // Resetting _pruned makes the next write create and prune the new folder.
                _pruned = default;
            }
        }
    }

    /// <summary>Le fichier qu'une ligne écrite maintenant rejoindrait.</summary>
    public static string Path => FileFor(DateOnly.FromDateTime(DateTime.Now));

    /// <summary>Le fichier d'un jour donné, existant ou non.</summary>
    public static string FileFor(DateOnly day) =>
        System.IO.Path.Combine(Folder, Prefix + day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".log");

    /// <summary>
    /// Les journaux du dossier, du plus ancien au plus récent — un nom daté tombe juste dans
    /// l'ordre alphabétique.
    /// </summary>
    public static IReadOnlyList<string> Files()
    {
        try
        {
            if (!Directory.Exists(Folder))
            {
                return [];
            }

            // The DayOf filter drops names like "miritia-drive-start.log". Because yyyy-MM-dd has
            // a fixed width, ordinal order is date order.
            return Directory.EnumerateFiles(Folder, Prefix + "*.log")
                .Where(file => DayOf(file) is not null)
                .Order(StringComparer.Ordinal)
                .ToList();
        }
        catch (Exception failure) when (failure is IOException or UnauthorizedAccessException)
        {
            return [];
        }
    }

    /// <summary>
    /// Les journaux des sept journées finissant à <paramref name="today"/> incluse — la même
    /// borne que l'élagage.
    /// </summary>
    public static IReadOnlyList<string> Recent(DateOnly today)
    {
        // -KeptDays + 1 gives seven days inclusive: for today the 10th, oldest is the 4th.
        var oldest = today.AddDays(-KeptDays + 1);
        return Files().Where(file => DayOf(file) is { } day && day >= oldest && day <= today).ToList();
    }

    /// <summary>Écrit une ligne sous un thème, les chemins masqués.</summary>
    public static void Note(string topic, string line) => Write(DateTimeOffset.Now, topic, Scrub(line));

    /// <summary>Écrit une erreur sous un thème, telle que <see cref="Describe"/> la raconte.</summary>
    public static void Note(string topic, Exception failure) =>
        Write(DateTimeOffset.Now, topic, Describe(failure));

    /// <summary>
    /// Ce qu'une erreur dit sans son message: le type et le HRESULT de chaque niveau, quatre
    /// au plus, puis les premiers cadres de la première pile connue.
    /// </summary>
    public static string Describe(Exception failure)
    {
        if (failure is null)
        {
            return "null";
        }

        var trace = new StringBuilder();
        StackTrace? origin = null;
        var current = failure;
        // At most four levels are described, outermost first, each as type plus HRESULT in eight
        // hex digits.
        for (var level = 0; current is not null && level < 4; level++, current = current.InnerException)
        {
            if (level > 0)
            {
                trace.Append(" ← ");
            }
            trace.Append(current.GetType().Name).Append(" 0x").Append(current.HResult.ToString("X8", CultureInfo.InvariantCulture));
            // The first level that has frames supplies the stack. An exception that was created
            // but never thrown has none.
            if (origin is null && new StackTrace(current, false) is { FrameCount: > 0 } found)
            {
                origin = found;
            }
        }

        // Les cadres sans leurs paramètres: la méthode seule suffit à situer l'erreur.
        var frames = (origin ?? new StackTrace(failure, false))
            .ToString()
            .Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Where(frame => frame.StartsWith("at ", StringComparison.Ordinal))
            .Select(frame =>
            {
                // "at Ns.Type.Method(String s) in …" becomes "Ns.Type.Method". A frame with no
                // parenthesis is kept whole, without its "at ".
                var body = frame[3..];
                var paren = body.IndexOf('(', StringComparison.Ordinal);
                return paren > 0 ? body[..paren] : frame[3..];
            })
            .Take(Frames)
            .ToList();
        if (frames.Count > 0)
        {
            trace.Append(" @ ").AppendJoin(" < ", frames);
        }
        // Type and frame names still go through Scrub, so anything path-like in them is masked.
        return Scrub(trace.ToString());
    }

    /// <summary>
    /// La ligne sur une seule ligne, et tout ce qui ressemble à un chemin remplacé, jusqu'à la
    /// fin de la ligne, par <see cref="Scrubbed"/>.
    /// </summary>
    public static string Scrub(string line)
    {
        if (string.IsNullOrEmpty(line))
        {
            return string.Empty;
        }

        // Line endings are flattened first because `.` stops at a newline. Otherwise the mask
        // would end at the first line break instead of the end of the text.
        return PathLike().Replace(line.ReplaceLineEndings(" "), Scrubbed);
    }

    /// <summary>La ligne contient quelque chose qui ressemble à un chemin.</summary>
    public static bool LooksLikePath(string line) =>
        !string.IsNullOrEmpty(line) && PathLike().IsMatch(line);

    /// <summary>
    /// Élague les journaux trop anciens et efface le journal de démarrage laissé dans le
    /// dossier temporaire.
    /// </summary>
    public static void Tidy(string? temporary = null)
    {
        using (Gate.EnterScope())
        {
            // Tidy does not set _pruned, so the day's first Write still prunes once more.
            Prune(DateOnly.FromDateTime(DateTime.Now));
        }

        try
        {
            var marker = System.IO.Path.Combine(temporary ?? System.IO.Path.GetTempPath(), "miritia-drive-start.log");
            // File.Delete does not throw for a missing file, so only IO or access errors reach the
            // empty catch.
            File.Delete(marker);
        }
        catch (Exception failure) when (failure is IOException or UnauthorizedAccessException)
        {
        }
    }

    public static void Prune(DateOnly today)
    {
        // Sept jours, aujourd'hui compris.
        var oldest = today.AddDays(-(KeptDays - 1));
        foreach (var file in Files())
        {
            // With today the 10th, oldest is the 4th and the file for the 3rd goes. A delete that
            // fails is left for a later prune.
            if (DayOf(file) is { } day && day < oldest)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception failure) when (failure is IOException or UnauthorizedAccessException)
                {
                }
            }
        }
    }

    /// <summary>
    /// Ajoute la ligne, horodatée, au journal du jour de <paramref name="at"/>; au-delà de
    /// <see cref="MaxFileBytes"/>, une seule ligne le signale et la suite du jour est perdue.
    /// </summary>
    internal static void Write(DateTimeOffset at, string topic, string line)
    {
        var day = DateOnly.FromDateTime(at.LocalDateTime);
        // Only the message is cut, to 2000 characters plus "…". The timestamp and topic are added
        // after.
        if (line.Length > MaxLine)
        {
            line = line[..MaxLine] + "…";
        }

        var text = string.Create(
            CultureInfo.InvariantCulture,
            $"{at.LocalDateTime:yyyy-MM-dd HH:mm:ss.fff} {Scrub(topic)} {line}{Environment.NewLine}");

        using (Gate.EnterScope())
        {
            try
            {
                var file = FileFor(day);
                // Pruning and folder creation run once per calendar day of the written line within
                // this process, not once per line.
                if (_pruned != day)
                {
                    System.IO.Directory.CreateDirectory(Folder);
                    Prune(day);
                    _pruned = day;
                }

                var size = File.Exists(file) ? new FileInfo(file).Length : 0L;
                // The limit is measured in UTF-8 bytes, not characters. A file at 1,048,000 bytes
                // refuses a 600-byte line, since 1,048,600 > 1,048,576.
                if (size + Encoding.UTF8.GetByteCount(text) > MaxFileBytes)
                {
                    // _full is per process, so each process writes the full notice once per day.
                    // That notice itself may push the file slightly past the limit.
                    if (_full != day)
                    {
                        _full = day;
                        File.AppendAllText(file, string.Create(
                            CultureInfo.InvariantCulture,
                            $"{at.LocalDateTime:yyyy-MM-dd HH:mm:ss.fff} journal plein, la suite du jour est perdue{Environment.NewLine}"));
                    }
                    return;
                }

                File.AppendAllText(file, text);
            }
            catch (Exception failure) when (failure is IOException or UnauthorizedAccessException)
            {
                // Un journal qui ne s'écrit pas n'arrête rien.
            }
        }
    }

    /// <summary>Le jour d'un journal dont le nom est une date; <c>null</c> sinon.</summary>
    private static DateOnly? DayOf(string file)
    {
        var stem = System.IO.Path.GetFileNameWithoutExtension(file);
        // The match is exact: prefix, then yyyy-MM-dd with nothing after it, so any other suffix
        // yields null.
        return stem.StartsWith(Prefix, StringComparison.Ordinal)
            && DateOnly.TryParseExact(
                stem[Prefix.Length..],
                "yyyy-MM-dd",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out var day)
                ? day
                : null;
    }

    /// <summary>
    /// Ce qui ressemble à un chemin, jusqu'à la fin de la ligne: lettre de lecteur, chemin
    /// UNC, dossier utilisateur, chemin absolu Unix ou <c>~/</c>.
    /// </summary>
    [GeneratedRegex(
        """(?:(?<![A-Za-z])[A-Za-z]:[\\/]|\\\\|[\\/](?:Users|Documents and Settings|home)[\\/]|(?<![\w.:/~\]\)}\-])/[^\s/]+/|(?<!\w)~/).*""",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex PathLike();
}
