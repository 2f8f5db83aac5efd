/*
 * Shows folders and files in the desktop's file manager by calling FileManager1 over the session
 * bus that GtkNative opens once, and opens everything else with xdg-open. ShowAsync sends one file
 * URI and an empty startup id. With no bus, or when the call throws a D-Bus, invalid-operation or
 * URI error, it passes a fallback path to xdg-open instead, noting the error in the journal.
 * Launch starts xdg-open without a shell and does not wait for it.
 */
using System.ComponentModel;
using System.Diagnostics;
using BrareRio.Linux.Engine;
using BrareRio.Linux.Portals;
using Tmds.DBus.Protocol;

namespace BrareRio.Linux.App;

/// <summary>
/// Folders and files shown in the desktop's file manager (org.freedesktop.FileManager1, which
/// selects the item), everything else opened by <c>xdg-open</c>, which under Flatpak goes through
/// the OpenURI portal.
/// </summary>
internal sealed class GtkDesktop : IDesktop
{
    public static GtkDesktop Instance { get; } = new();

    private GtkDesktop()
    {
    }

    /// <summary>
    /// The task is not awaited, so the caller returns before the file manager answers.
    /// </summary>
    public void ShowFolder(string folder) => _ = ShowAsync("ShowFolders", folder, folder);

    /// <summary>Without a file manager on the bus, the folder holding the file opens instead.</summary>
    public void ShowFile(string file) => _ = ShowAsync("ShowItems", file, Path.GetDirectoryName(file) ?? file);

    public void Open(string file) => Launch(file);

    public void Browse(Uri address)
    {
        ArgumentNullException.ThrowIfNull(address);
        Launch(address.AbsoluteUri);
    }

    private static async Task ShowAsync(string method, string path, string fallback)
    {
        try
        {
            if (await GtkNative.SessionBusAsync().ConfigureAwait(false) is { } bus)
            {
                MessageBuffer call;
                using (var writer = bus.GetMessageWriter())
                {
                    writer.WriteMethodCallHeader("org.freedesktop.FileManager1", "/org/freedesktop/FileManager1",
                        "org.freedesktop.FileManager1", method, "ass");
                    // The method takes a list of URIs plus a startup id; the empty string gives
                    // none.
                    writer.WriteArray(new[] { new Uri(path).AbsoluteUri });
                    writer.WriteString(string.Empty);
                    call = writer.CreateMessage();
                }

                await bus.CallMethodAsync(call).ConfigureAwait(false);
                return;
            }
        }
        catch (Exception exception) when (exception is DBusExceptionBase or InvalidOperationException or UriFormatException)
        {
            Journal.Note("bureau", Portal.Failure(exception));
        }

        // For ShowFile this is the parent folder, so the folder opens without the file selected.
        Launch(fallback);
    }

    private static void Launch(string target)
    {
        try
        {
            var start = new ProcessStartInfo("xdg-open") { UseShellExecute = false };
            // Passed as a single argument, so spaces in a path are not split and nothing is read
            // by a shell.
            start.ArgumentList.Add(target);
            // Only the handle is released; xdg-open runs on and its exit is never checked.
            Process.Start(start)?.Dispose();
        }
        catch (Exception exception) when (exception is Win32Exception or InvalidOperationException)
        {
            Journal.Note("bureau", exception.GetType().Name);
        }
    }
}
