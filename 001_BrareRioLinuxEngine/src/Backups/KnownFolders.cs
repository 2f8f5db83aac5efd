using System.Globalization;

namespace BrareRio.Linux.Engine.Backups;

/// <summary>The user's standard folders (xdg-user-dirs): where each is, and what it is called in
/// the user's language.</summary>
public static class KnownFolders
{
    /// <summary>Key, the xdg-user-dirs name, the English label, the French label.</summary>
    private static readonly (string Name, string Xdg, string English, string French)[] Standard =
    [
        ("Documents", "DOCUMENTS", "Documents", "Documents"),
        ("Pictures", "PICTURES", "Pictures", "Images"),
        ("Music", "MUSIC", "Music", "Musique"),
        ("Videos", "VIDEOS", "Videos", "Vidéos"),
        ("Desktop", "DESKTOP", "Desktop", "Bureau"),
        ("Downloads", "DOWNLOAD", "Downloads", "Téléchargements"),
    ];

    /// <summary>The language the user's session speaks, as two letters.</summary>
    public static string SessionLanguage() => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

    /// <summary>The standard folders that exist, by where they really are, labelled in French for
    /// "fr" and in English otherwise. A folder set to the home itself is turned off, and left out.</summary>
    public static IReadOnlyList<(string Name, string Label, string Path)> Resolve(string language)
    {
        var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile, Environment.SpecialFolderOption.DoNotVerify);
        var set = Configured(home);
        var french = string.Equals(language, "fr", StringComparison.OrdinalIgnoreCase);
        List<(string Name, string Label, string Path)> result = [];
        foreach (var (name, xdg, englishLabel, frenchLabel) in Standard)
        {
            var path = set.TryGetValue(xdg, out var chosen) ? chosen : Path.Combine(home, name);
            if (BackupPaths.Same(BackupPaths.Trim(path), BackupPaths.Trim(home)) || !Directory.Exists(path)) continue;
            result.Add((name, french ? frenchLabel : englishLabel, BackupPaths.Resolved(path)));
        }
        return result;
    }

    /// <summary>What user-dirs.dirs sets, "$HOME" spelled out: XDG_DOCUMENTS_DIR="$HOME/Docs" gives
    /// DOCUMENTS → /home/u/Docs.</summary>
    private static Dictionary<string, string> Configured(string home)
    {
        var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        if (string.IsNullOrEmpty(config) || !Path.IsPathFullyQualified(config)) config = Path.Combine(home, ".config");
        Dictionary<string, string> set = new(StringComparer.Ordinal);
        string[] lines;
        try { lines = File.ReadAllLines(Path.Combine(config, "user-dirs.dirs")); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { return set; }
        foreach (var line in lines)
        {
            var equals = line.IndexOf('=', StringComparison.Ordinal);
            var key = equals < 0 ? "" : line[..equals].Trim();
            if (!key.StartsWith("XDG_", StringComparison.Ordinal) || !key.EndsWith("_DIR", StringComparison.Ordinal)) continue;
            var value = line[(equals + 1)..].Trim().Trim('"');
            if (value.StartsWith("$HOME", StringComparison.Ordinal)) value = home + value[5..];
            if (Path.IsPathFullyQualified(value)) set[key[4..^4]] = value;
        }
        return set;
    }
}
