using System.Reflection;
using BrareRio.Linux.Engine;

namespace BrareRio.Linux.App;

/// <summary>Détecte une version installée plus récente et redémarre pour l'utiliser.</summary>
internal sealed class InstalledUpdates(Func<bool> flatpakNewer, Func<Task> restart) : IUpdates
{
    public const string Launcher = "/usr/bin/miritia-drive";
    private const string Assembly = "miritia-drive.dll";

    public Task<UpdateCheck> CheckAsync(CancellationToken cancellationToken = default) =>
        Task.FromResult(new UpdateCheck(Newer() ? UpdateState.UpdateInstalled : UpdateState.UpToDate));

    public async Task<UpdateCheck> InstallAsync(CancellationToken cancellationToken = default)
    {
        if (!Newer()) return new UpdateCheck(UpdateState.UpToDate);
        // Resumes on the caller's context after the restart callback finishes.
        await restart().ConfigureAwait(true);
        return new UpdateCheck(UpdateState.UpdateInstalled);
    }

    /// <summary>Dit si une version plus récente que celle en cours est installée.</summary>
    public bool Newer() => flatpakNewer() || Newer(Running(), Installed(Folders()));

    /// <summary>
    /// Both versions must be known, and equal versions do not count as newer, so a parse failure on
    /// either side reports up to date.
    /// </summary>
    internal static bool Newer(Version? running, Version? installed) => running is not null && installed is not null && installed > running;

    internal static Version? Running() => Version.TryParse(AppVersion.Current, out Version? version) ? version : null;

    /// <summary>Lit la version de l'assemblage dans chaque dossier d'installation et garde la plus haute.</summary>
    internal static Version? Installed(IEnumerable<string> folders)
    {
        Version? best = null;
        // Distinct drops the second scan when the launcher link resolves into the running folder.
        foreach (string folder in folders.Distinct(StringComparer.Ordinal))
        {
            try
            {
                string assembly = Path.Combine(folder, Assembly);
                // Assemblies that are missing, unreadable or not managed are skipped, so one bad
                // folder does not fail the whole check.
                if (File.Exists(assembly) && AssemblyName.GetAssemblyName(assembly).Version is { } version && (best is null || version > best)) best = version;
            }
            catch (Exception caught) when (caught is IOException or BadImageFormatException or UnauthorizedAccessException or ArgumentException) { }
        }
        return best;
    }

    private static IEnumerable<string> Folders()
    {
        yield return AppContext.BaseDirectory;
        // The launcher's link points into the directory of the installed build.
        string? target = null;
        // Follows the whole link chain. A launcher that is not a link gives null and adds no
        // folder, and a missing one throws IOException, which is ignored.
        try { target = File.ResolveLinkTarget(Launcher, true)?.FullName; } catch (IOException) { }
        if (target is not null && Path.GetDirectoryName(target) is { } folder) yield return folder;
    }
}
