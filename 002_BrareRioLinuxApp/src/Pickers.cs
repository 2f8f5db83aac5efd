using Gio;
using GLib;
using Gtk;

namespace BrareRio.Linux.App;

/// File choices for the desktop: the portal dialogue on GTK 4.10,
/// which is where the asynchronous one exists.
internal static class Pickers
{
    /// <summary>
    /// This checks the GTK loaded at run time, so 4.8, for example, takes the FileChooserNative
    /// path.
    /// </summary>
    private static bool Modern => Gtk.Functions.GetMinorVersion() >= 10;

    public static async Task<string?> FolderAsync(Window parent, string title)
    {
        if (!Modern)
        {
            return await NativeAsync(parent, title, FileChooserAction.SelectFolder);
        }
        FileDialog dialog = FileDialog.New();
        dialog.SetTitle(title);
        dialog.SetModal(true);
        try
        {
            // A null file also counts as no choice.
            return (await dialog.SelectFolderAsync(parent))?.GetPath();
        }
        // Dismissing the dialogue is a choice of none, not an error.
        catch (GException)
        {
            return null;
        }
    }

    public static async Task<string?> SaveAsync(Window parent, string suggested, string title)
    {
        if (!Modern)
        {
            return await NativeAsync(parent, title, FileChooserAction.Save, suggested);
        }
        FileDialog dialog = FileDialog.New();
        dialog.SetTitle(title);
        dialog.SetModal(true);
        // The name alone only names the file. The folder has to be
        // named too, or it opens in `/` by way of the current one.
        dialog.SetInitialName(suggested);
        string? downloads = Downloads();
        if (downloads is not null)
        {
            dialog.SetInitialFolder(FileHelper.NewForPath(downloads));
        }
        try
        {
            return (await dialog.SaveAsync(parent))?.GetPath();
        }
        catch (GException)
        {
            return null;
        }
    }

    private static Task<string?> NativeAsync(Window parent, string title, FileChooserAction action, string? name = null)
    {
        TaskCompletionSource<string?> done = new();
        FileChooserNative chooser = FileChooserNative.New(title, parent, action, null, null);
        chooser.SetModal(true);
        // A folder picker with no name would pre-fill the save box.
        if (name is not null)
        {
            chooser.SetCurrentName(name);
        }
        // Any response other than Accept, closing included, gives null. The chooser is destroyed
        // only after its file has been read.
        chooser.OnResponse += (_, e) =>
        {
            done.TrySetResult(e.ResponseId == (int)ResponseType.Accept ? chooser.GetFile()?.GetPath() : null);
            chooser.Destroy();
        };
        chooser.Show();
        // Completes only when the user answers.
        return done.Task;
    }

    /// The user's Downloads directory, if it exists — where every other
    /// GTK application offers to save.
    public static string? Downloads()
    {
        string? path = GLib.Functions.GetUserSpecialDir(UserDirectory.DirectoryDownload);
        // A configured but missing folder counts as none, and the dialogue keeps its own default.
        return path is not null && Directory.Exists(path) ? path : null;
    }
}
