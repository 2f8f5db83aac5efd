using System.Text.Json;

namespace BrareRio.Linux.Engine;

/// <summary>
/// Les réglages sur le disque, au même endroit que le reste du client
/// (<see cref="Installation.Current"/>). Un fichier absent ou corrompu
/// donne les valeurs par défaut, jamais une erreur : le client démarre,
/// le journal dit ce qui a été refusé.
/// </summary>
public sealed class SettingsStore
{
    public SettingsStore(string path) => Path = path;

    /// <summary>
    /// Le fichier de réglages de l'installation courante.
    /// </summary>
    public static string DefaultPath => Installation.Current.SettingsFile;

    public string Path { get; }

    public ClientSettings Load()
    {
        ClientSettings? parsed;
        try
        {
            if (!File.Exists(Path))
            {
                return ClientSettings.Defaults;
            }

            // A file containing only the JSON literal null deserializes to null, which is treated
            // as empty below.
            parsed = JsonSerializer.Deserialize(File.ReadAllText(Path), SettingsJson.Default.ClientSettings);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException
            or System.Text.Json.JsonException or NotSupportedException)
        {
            // Only the exception types in the filter fall back to defaults. Any other exception
            // propagates to the caller.
            Journal.Note("réglages", "illisibles (" + exception.GetType().Name + "), valeurs par défaut");
            return ClientSettings.Defaults;
        }

        // If one field fails Check, the whole file is replaced by defaults, not just that field.
        var refused = parsed is null ? "empty" : SettingsRules.Check(parsed);
        if (parsed is null || refused is not null)
        {
            Journal.Note("réglages", "refusés (" + refused + "), valeurs par défaut");
            return ClientSettings.Defaults;
        }

        return parsed;
    }

    public void Save(ClientSettings settings)
    {
        ArgumentNullException.ThrowIfNull(settings);
        // For a bare file name the directory is empty, and no directory is created.
        var directory = System.IO.Path.GetDirectoryName(Path);
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }

        // Écrit à côté puis remplace : le fichier est entier ou pas du
        // tout, jamais tronqué.
        var temporary = Path + ".tmp";
        // WriteAllText overwrites any .tmp file left behind by an earlier failed save.
        File.WriteAllText(temporary, JsonSerializer.Serialize(settings, SettingsJson.Default.ClientSettings));
        File.Move(temporary, Path, overwrite: true);
    }
}
