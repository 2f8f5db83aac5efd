using System.Reflection;

namespace BrareRio.Linux.Engine;

/// <summary>
/// Ce qui sépare les deux installations de Miritia Drive sur un même poste, production et
/// développement: chacune a son dossier de données, son identifiant de secrets et son
/// dossier synchronisé par défaut. Le canal est lu dans les métadonnées de l'assembly lancée.
/// </summary>
public sealed record Installation
{
    /// <summary>La clé de métadonnée d'assembly qui porte le canal de l'installation.</summary>
    public const string ChannelMetadata = "MiritiaChannel";

    /// <summary>
    /// Le fichier, dans le dossier de données, où l'installation qui a pris le dossier
    /// signe son canal.
    /// </summary>
    public const string MarkFile = "channel";
    private const string PlainName = "Miritia Drive";

    /// <summary>La résolution unique, faite à la première lecture.</summary>
    private static readonly Lazy<Installation> Resolved = new(Detect);

    public required ClientChannel Channel { get; init; }

    /// <summary>Le dossier des préférences, des fichiers d'état et des journaux.</summary>
    public required string DataFolder { get; init; }

    /// <summary>L'identifiant des secrets — le « nom de compte ».</summary>
    public required string CredentialTarget { get; init; }

    /// <summary>Les identifiants que ces secrets ont portés auparavant.</summary>
    public IReadOnlyList<string> LegacyCredentialTargets { get; init; } = [];

    /// <summary>Le dossier synchronisé proposé à la première connexion.</summary>
    public required string DefaultRoot { get; init; }

    /// <summary>Le dossier de connexion d'un client non empaqueté, à côté du dossier de données.</summary>
    public string UnpackagedSignInFolder => DataFolder + ".sign-in";

    /// <summary>Le dossier des journaux — la trace que l'assistance attend sur un poste.</summary>
    public string LogFolder => Path.Combine(DataFolder, "logs");

    /// <summary>Le fichier de ces préférences-ci.</summary>
    public string SettingsFile => Path.Combine(DataFolder, "config.json");

    /// <summary>L'installation de ce processus.</summary>
    public static Installation Current => Resolved.Value;

    /// <summary>
    /// Le calcul de la résolution: ni l'assembly ni le système ne sont lus ici, l'appelant
    /// les donne — le test peut alors parcourir les deux installations.
    /// </summary>
    /// <exception cref="ArgumentException"><paramref name="dataHome"/> ou <paramref name="home"/> est vide.</exception>
    public static Installation Resolve(string channel, string dataHome, string home)
    {
        ArgumentException.ThrowIfNullOrEmpty(dataHome);
        ArgumentException.ThrowIfNullOrEmpty(home);

        // The match is exact and ordinal. Null, "Production" or any other value resolves to
        // development, so a build without the metadata is never production.
        var production = string.Equals(channel, "production", StringComparison.Ordinal);

        return production
            ? new Installation
            {
                Channel = ClientChannel.Production,
                DataFolder = Path.Combine(dataHome, "miritia-drive"),
                CredentialTarget = PlainName,
                DefaultRoot = Path.Combine(home, PlainName),
            }
            : new Installation
            {
                Channel = ClientChannel.Development,
                DataFolder = Path.Combine(dataHome, "miritia-drive-development"),
                CredentialTarget = "Miritia Drive (development)",
                DefaultRoot = Path.Combine(home, "Miritia Drive (development)"),
            };
    }

    /// <summary>Le chemin tel qu'on le montre hors du processus: sous Linux, inchangé.</summary>
    public static string OutsideView(string path)
    {
        ArgumentNullException.ThrowIfNull(path);
        return path;
    }

    /// <summary>
    /// La marque du dossier de données: le canal qu'une installation y a signé, sinon s'il
    /// contient déjà quelque chose ou non.
    /// </summary>
    /// <exception cref="ArgumentNullException"><paramref name="folder"/> est <c>null</c>.</exception>
    public static FolderMark Read(string folder)
    {
        ArgumentNullException.ThrowIfNull(folder);
        try
        {
            var marked = Path.Combine(folder, MarkFile);
            if (File.Exists(marked))
            {
                // Trim accepts a trailing newline. Any other content reads as Unmarked, never as
                // Empty or Occupied.
                return File.ReadAllText(marked).Trim() switch
                {
                    "production" => FolderMark.Production,
                    "development" => FolderMark.Development,
                    _ => FolderMark.Unmarked,
                };
            }

            // Sans drapeau, occupé seulement s'il contient autre chose que les journaux.
            return Directory.Exists(folder)
                && Directory.EnumerateFileSystemEntries(folder).Any(entry =>
                    !string.Equals(Path.GetFileName(entry), "logs", StringComparison.Ordinal))
                    ? FolderMark.Occupied
                    : FolderMark.Empty;
        }
        catch (Exception failure) when (failure is IOException or UnauthorizedAccessException)
        {
            // A read failure gives Unmarked rather than Empty, so an unreadable folder is not
            // taken as free.
            return FolderMark.Unmarked;
        }
    }

    /// <summary>
    /// Crée le dossier de données et y signe le canal de cette installation, s'il n'est pas
    /// encore signé.
    /// </summary>
    public void Claim()
    {
        try
        {
            // Le dossier n'est accessible qu'à l'utilisateur.
            Directory.CreateDirectory(DataFolder, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            var marked = Path.Combine(DataFolder, MarkFile);
            // An existing mark is never overwritten, even one from the other channel.
            if (!File.Exists(marked))
            {
                File.WriteAllText(marked, Channel == ClientChannel.Production ? "production" : "development");
            }
        }
        catch (Exception failure) when (failure is IOException or UnauthorizedAccessException)
        {
            // Failure is logged, not thrown. The journal lives under this same folder, so the note
            // may fail too, and Journal swallows that.
            Journal.Note("installation", failure);
        }
    }

    /// <summary>La résolution faite depuis le processus et le poste — voir <see cref="Resolve"/> pour le calcul.</summary>
    private static Installation Detect()
    {
        var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        // XDG_DATA_HOME s'il est posé et absolu (spec freedesktop), sinon ~/.local/share.
        string dataHome;
        var xdgDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        // A relative or empty XDG_DATA_HOME is ignored, following the freedesktop base-directory
        // rule.
        if (xdgDataHome is { Length: > 0 } && Path.IsPathFullyQualified(xdgDataHome))
        {
            dataHome = xdgDataHome;
        }
        else
        {
            dataHome = Path.Combine(home, ".local", "share");
        }

        // La methode GetEntryAssembly: c'est l'assemblee du client lance, pas le moteur.
        var channel = (Assembly.GetEntryAssembly() ?? typeof(Installation).Assembly)
            .GetCustomAttributes<AssemblyMetadataAttribute>()
            .FirstOrDefault(a => a.Key == ChannelMetadata)
            ?.Value;

        // channel is null when the entry assembly carries no channel metadata, and Resolve then
        // picks development.
        return Resolve(channel, dataHome, home);
    }
}
