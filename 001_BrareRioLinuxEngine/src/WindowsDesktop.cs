using System.Diagnostics;

namespace BrareRio.Linux.Engine;

/// <summary>
/// Ouvertures de l'application de bureau. <see cref="Explorer"/> passe ses arguments
/// à un processus unique ; <see cref="Shell"/> transmet l'adresse web ou le chemin à la coquille, adresse ou
/// fichier n'étant jamais concaténés dans une commande.
/// </summary>
public sealed class WindowsDesktop : IDesktop
{
    /// <inheritdoc />
    public void ShowFolder(string folder)
    {
        Explorer(folder);
    }

    /// <inheritdoc />
    public void ShowFile(string file)
    {
        // The switch and the path go as separate arguments, so the path is quoted on its own and
        // never spliced into the switch.
        Explorer("/select,", file);
    }

    /// <inheritdoc />
    public void Open(string file)
    {
        Shell(file);
    }

    /// <inheritdoc />
    public void Browse(Uri address)
    {
        ArgumentNullException.ThrowIfNull(address);
        // Other schemes, such as file, are refused before they reach the shell.
        if (address.Scheme is not ("https" or "http"))
        {
            throw new ArgumentException("only web addresses are handed to the browser", nameof(address));
        }

        Shell(address.AbsoluteUri);
    }

    private static void Explorer(params string[] arguments)
    {
        // The full path under the Windows folder is used, not a search-path lookup.
        var start = new ProcessStartInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe"))
        {
            UseShellExecute = false,
        };
        foreach (var argument in arguments)
        {
            start.ArgumentList.Add(argument);
        }

        using var process = Process.Start(start);
    }

    private static void Shell(string target)
    {
        // Shell execute opens the target with its associated handler.
        var start = new ProcessStartInfo(target)
        {
            UseShellExecute = true,
        };
        using var process = Process.Start(start);
    }
}
