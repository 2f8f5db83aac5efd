using System.IO.Compression;
using BrareRio.Core.Index;
using BrareRio.Core.Transfer;

namespace BrareRio.Linux.Engine;

/// <summary>
/// What the support ticket carries. A bug report from a Linux application comes with no
/// product profile and nobody to ask what the machine was, so the archive answers the
/// usual first question - <i>what is your distribution, and does Flatpak report a
/// different one</i> - before anyone writes it.
///
/// <para>
/// It holds no name that identifies anybody and no secret - not the sign-in token, not an
/// item's name, not a path. A disk is reported as the kind of disk it is and how much of
/// it is free, never as where it is mounted.
/// </para>
/// </summary>
public static class DebugArchive
{
    /// <summary>How much of the activity log goes in: a working day or two, not a year.</summary>
    public const int ActivityLines = 1000;

    /// <summary>
    /// Written first, so a reader who opens the archive learns what it holds.
    /// </summary>
    private const string Readme =
        "Miritia Drive pour Linux - archive de débogage\n" +
        "===========================================\n\n" +
        "Cette archive aide le support de Miritia'Melmetec à comprendre une panne. Elle a été créée sur\n" +
        "votre ordinateur et n'est envoyée à personne : c'est vous qui choisissez de la joindre à\n" +
        "votre demande.\n\n" +
        "Elle contient :\n" +
        "- etat.json : la version de l'application, son état et ses réglages ;\n" +
        "- systeme.json : votre système (distribution, noyau, bureau, Flatpak), le type du disque\n" +
        "  du dossier Miritia Drive et la place libre, sans son emplacement ;\n" +
        "- moteur.json : le travail en attente et ses erreurs, en nombres et en codes, et\n" +
        "  l'identifiant de votre compte ;\n" +
        "- activite.json : les 1 000 dernières lignes de l'historique, sans nom ni chemin, avec\n" +
        "  l'identifiant de chaque élément ;\n" +
        "- journal/ : les erreurs des sept derniers jours ;\n" +
        "- trace/ : le déroulé des trois derniers jours (transferts, requêtes, lectures du drive).\n\n" +
        "Elle ne contient jamais : votre adresse e-mail, votre nom ou celui de l'ordinateur, le nom\n" +
        "ou l'emplacement de vos fichiers et dossiers, leur contenu, vos motifs d'exclusion, vos\n" +
        "liens de partage, vos jetons de connexion, vos cookies ni votre adresse IP.\n\n" +
        "Miritia Drive for Linux - debugging archive\n" +
        "========================================\n\n" +
        "This archive helps Miritia'Melmetec's support understand a fault. It was made on your computer\n" +
        "and is sent to nobody: you choose whether to attach it to your request.\n\n" +
        "It holds the application's version, state and settings; your system (distribution,\n" +
        "kernel, desktop, Flatpak), the kind of disk the Miritia Drive folder is on and its free\n" +
        "space, never where it is; the work waiting and its errors as numbers and codes, and your\n" +
        "account's identifier; the last 1,000 lines of the history without names or paths; the\n" +
        "errors of the last seven days; what happened in the last three days (transfers,\n" +
        "requests, reads of the drive).\n\n" +
        "It never holds your e-mail address, your name or the computer's, the names or locations\n" +
        "of your files and folders, their content, your exclusion patterns, your share links,\n" +
        "your sign-in tokens, your cookies or your IP address.\n";

    /// <summary>
    /// Everything the menu can write with no window open - or with the engine unable to
    /// start, which is precisely when it needs it.
    /// </summary>
    public static async Task<SystemFacts> DescribeSystemAsync(
        SyncService service, IReadOnlyDictionary<string, string>? host = null)
    {
        ArgumentNullException.ThrowIfNull(service);
        var (distribution, version) = LinuxFacts.Distribution();
        var (flatpak, flatpakVersion) = LinuxFacts.Sandbox();
        var (folderFileSystem, folderBirthTimes, folderFreeGb) = LinuxFacts.Folder(service.Root);
        var (watches, instances, ownWatches) = LinuxFacts.Inotify();
        var conditions = SystemConditions.Read();

        // Null means the state is unknown, which a reader must not take for "off".
        string? autostart;
        try
        {
            var startup = await StartupRegistration.Switch.ReadAsync().ConfigureAwait(false);
            // A locked switch reports "locked" whether or not it is enabled. Only an unlocked one
            // reports on or off.
            autostart = startup.Locked ? "locked" : startup.Enabled ? "on" : "off";
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException)
        {
            // The setting cannot be read: the entry simply stays unknown. A ticket cannot
            // wait on it.
            autostart = null;
        }

        return new SystemFacts
        {
            Distribution = distribution,
            DistributionVersion = version,
            Kernel = LinuxFacts.Kernel(),
            Desktop = LinuxFacts.Desktop(),
            Session = LinuxFacts.Session(),
            Packaging = LinuxFacts.Packaging(),
            FlatpakRuntime = flatpak,
            FlatpakVersion = flatpakVersion,
            UptimeSeconds = (long)LinuxFacts.Uptime().TotalSeconds,
            // The local time is one of the questions an archive asks: a clock set a year
            // forward explains work "expiring in minus 366 days".
            UtcOffsetMinutes = (int)TimeZoneInfo.Local.GetUtcOffset(DateTimeOffset.Now).TotalMinutes,
            FolderFileSystem = LinuxFacts.Plain(folderFileSystem),
            FolderBirthTimes = folderBirthTimes,
            FolderFreeGigabytes = folderFreeGb,
            InotifyMaxWatches = watches,
            InotifyMaxInstances = instances,
            InotifyWatches = ownWatches,
            Offline = conditions.Offline,
            Metered = conditions.Metered,
            Autostart = autostart,
            // Which store holds the sign-in token.
            Keyring = ProtectedTokenFile.Keyring?.GetType().Name ?? "none",
            Host = Cleaned(host),
        };
    }

    /// <summary>
    /// What the engine knows, as the engine holds it, so an engine that no longer runs
    /// still reports.
    /// </summary>
    public static EngineFacts DescribeEngine(SyncService service, DateTimeOffset now)
    {
        ArgumentNullException.ThrowIfNull(service);
        var (waiting, nextDue, stuck) = service.WorkSummary();
        var transfers = service.Transfers.Snapshot();
        return new EngineFacts
        {
            AccountId = service.AccountId,
            QueueTotal = waiting,
            NextDueInSeconds = nextDue is { } at ? Math.Max(0L, (long)(at - now).TotalSeconds) : null,
            // The name of the operation, never its path.
            StuckByKind = stuck.GroupBy(op => op.Kind.ToString())
                .ToDictionary(g => g.Key, g => g.Count(), StringComparer.Ordinal),
            StuckByCode = stuck.GroupBy(op => LinuxFacts.Plain(op.LastError) ?? "none")
                .ToDictionary(g => g.Key, g => g.Count(), StringComparer.Ordinal),
            RefusedNamesByCode = service.RefusedNames()
                .GroupBy(name => name.Code)
                .ToDictionary(g => g.Key, g => g.Count(), StringComparer.Ordinal),
            LongPaths = service.LongPathCount,
            HeldDeletions = service.HeldDeletions,
            Transfers = transfers.Count,
            TransferBytes = transfers.Sum(t => t.Bytes),
            UncheckedFolders = service.UncheckedFolders.Count,
            MissingUnchecked = service.LeftOutMissing,
            StrayParents = service.StrayParentCount(),
            IndexBytes = service.IndexBytes,
            LastSweep = service.LastSweep,
            LastFeed = service.LastFeed,
        };
    }

    /// <summary>
    /// The last thousand lines, names and paths stripped - what remains is what shows the
    /// sync worked or did not, which is what a support reply reads.
    /// </summary>
    public static IReadOnlyList<ActivityFact> DescribeActivity(SyncService service)
    {
        ArgumentNullException.ThrowIfNull(service);
        // The list is built here, so the activity is read when it is described, not later when the
        // archive is written.
        return [.. service.Activity(ActivityLines).Select(line => new ActivityFact
        {
            At = line.At,
            Direction = line.Direction.ToString().ToLowerInvariant(),
            Kind = LocalIndex.Text(line.Kind),
            Outcome = line.Succeeded ? "done" : "failed",
            Code = LinuxFacts.Plain(line.Code),
            Size = line.Size,
            // The drive's identifier, never the item's name: it is the one piece of the
            // activity line a support reply can act on without reading the account.
            EntryId = line.EntryId,
        })];
    }

    /// <summary>
    /// Puts the parts of an archive inside one that is already open.
    /// </summary>
    public static void WriteInto(
        ZipArchive zip, SystemFacts system, EngineFacts engine,
        IReadOnlyList<ActivityFact> activity, IEnumerable<string> trace)
    {
        ArgumentNullException.ThrowIfNull(zip);
        // First, so a reader opening the archive learns what it holds.
        Add(zip, "LISEZMOI.txt", System.Text.Encoding.UTF8.GetBytes(Readme));
        // Each part is serialized through the DebugJson context's type info, so the fields written
        // are the ones that context describes.
        Add(zip, "systeme.json", System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(system, DebugJson.Default.SystemFacts));
        Add(zip, "moteur.json", System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(engine, DebugJson.Default.EngineFacts));
        Add(zip, "activite.json", System.Text.Json.JsonSerializer.SerializeToUtf8Bytes(activity, DebugJson.Default.IReadOnlyListActivityFact));
        DiagnosticExport.AddDays(zip, "trace/", trace);
    }

    /// <summary>Writes the whole archive; the parts above go in through <see cref="DiagnosticExport.Write"/>'s fill callback.</summary>
    public static void Write(
        Stream destination, DiagnosticState state, SystemFacts system, EngineFacts engine,
        IReadOnlyList<ActivityFact> activity)
    {
        // Before the trace is read: the lines are buffered, and an action taken a second
        // before the export must be in the file it produces.
        DebugTrace.Flush();
        // One local date serves both the journal and the trace, so both windows end on the same
        // day even if the export runs across midnight.
        var today = DateOnly.FromDateTime(DateTime.Now);
        // The trace, the readme and the three JSON parts go in only when DiagnosticExport.Write
        // calls the callback, inside the archive it has opened on the destination.
        DiagnosticExport.Write(destination, Journal.Recent(today), state, zip => WriteInto(zip, system, engine, activity, DebugTrace.Recent(today)));
    }

    /// <summary>At most 64 entries, each kept only when its key and value are plain.</summary>
    private static Dictionary<string, string> Cleaned(IReadOnlyDictionary<string, string>? host)
    {
        var cleaned = new Dictionary<string, string>(StringComparer.Ordinal);
        // Only the first 64 entries are looked at, before any is judged, so a plain entry past the
        // 64th is dropped too. A null host gives an empty dictionary. An entry is kept only when
        // Plain returns its key and its value unchanged. One that Plain would alter is left out
        // whole rather than kept altered.
        foreach (var (key, value) in (host ?? new Dictionary<string, string>()).Take(64))
            if (LinuxFacts.Plain(key) == key && LinuxFacts.Plain(value) == value)
                cleaned[key] = value;
        return cleaned;
    }

    private static void Add(ZipArchive zip, string name, byte[] content)
    {
        // The entry stream is disposed before the next CreateEntry. In create mode a ZipArchive
        // takes only one open entry at a time.
        using var output = zip.CreateEntry(name, CompressionLevel.Optimal).Open();
        output.Write(content);
    }
}
