using BrareRio.Linux.Engine;
using BrareRio.Linux.Engine.Explorer;

namespace BrareRio.Linux.App;

/// <summary>
/// The file manager's verbs, <c>--explorer VERB "PATH"</c>: a launch that carries one hands it to
/// the running instance, which answers it and acts on the answer.
/// </summary>
internal sealed partial class Shell
{
    private const string ExplorerAction = "explorer";

    /// <summary>The request this launch carries, in the form <see cref="ExplorerRequest.TryParse"/> reads.</summary>
    private string? _explorer;

    /// <summary>Keeps <c>--explorer VERB PATH</c> and takes it out of the arguments GTK reads.</summary>
    public string[] TakeExplorer(string[] args)
    {
        ArgumentNullException.ThrowIfNull(args);
        var at = Array.IndexOf(args, ExplorerRequest.Switch);
        if (at < 0 || at + 2 >= args.Length)
            return args;
        _explorer = $"{ExplorerRequest.Switch} {args[at + 1]} \"{args[at + 2]}\"";
        return [.. args[..at], .. args[(at + 3)..]];
    }

    /// <summary>
    /// Hands the request to the primary instance and ends this launch; a launch that is itself the
    /// primary answers it and stays on as a tray app.
    /// </summary>
    private int HandExplorer(string line)
    {
        _app.ActivateAction(ExplorerAction, GLib.Variant.NewString(line));
        if (_app.GetIsRemote())
            return 0;
        _background = true;
        return -1;
    }

    private void AddExplorer()
    {
        var action = Gio.SimpleAction.New(ExplorerAction, GLib.VariantType.New("s"));
        action.OnActivate += (sender, e) => _ = AnswerExplorerAsync(e.Parameter?.GetString(out _));
        _app.AddAction(action);
    }

    /// <summary>The link goes to the clipboard, an address to the browser, a message to a notification.</summary>
    private async System.Threading.Tasks.Task AnswerExplorerAsync(string? line)
    {
        try
        {
            if (_service is not { } service || !ExplorerRequest.TryParse(line, out var request))
            {
                Journal.Note("explorateur", "demande refusée");
                return;
            }

            // Back on the UI thread, where the clipboard and the notifier live.
            var answer = await service.AnswerExplorerAsync(request, _stopping.Token).ConfigureAwait(true);
            if (answer.Copy is { } text)
                Gdk.Display.GetDefault()?.GetClipboard().SetText(text);
            if (answer.Browse is { } address)
                GtkDesktop.Instance.Browse(address);
            if (answer.Message is { } message)
                _notifier?.Say(message, Notifier.OpenActivity);
        }
        catch (Exception ex) when (ex is not OutOfMemoryException)
        {
            Journal.Note("explorateur", ex);
        }
    }
}
