using BrareRio.Linux.Engine;

namespace BrareRio.Linux.Tray;

/// <summary>
/// One entry of the tray menu.
/// </summary>
public sealed record TrayMenuItem(TrayCommand? Command, string Label)
{
    /// <summary>
    /// Id 0 is kept for separators. A command gets its enum value plus one, so even a command whose
    /// value is 0 gets a nonzero Id.
    /// </summary>
    public int Id => Command is { } command ? (int)command + 1 : 0;

    public static TrayMenuItem Separator { get; } = new(null, string.Empty);
}

/// <summary>The items a menu holds, separators included, in the order they show.</summary>
public static class TrayMenu
{
    public static IReadOnlyList<TrayMenuItem> For(TrayStrings strings, bool paused)
    {
        ArgumentNullException.ThrowIfNull(strings);

        var items = new List<TrayMenuItem>
        {
            new(TrayCommand.OpenFolder, strings.OpenFolder),
            new(TrayCommand.OpenWindow, strings.OpenWindow),
            TrayMenuItem.Separator,
        };
        // A paused menu has 7 items, with only Resume. An unpaused one has 8, with both pause
        // choices.
        if (paused)
        {
            items.Add(new TrayMenuItem(TrayCommand.Resume, strings.ResumeNow));
        }
        else
        {
            items.Add(new TrayMenuItem(TrayCommand.PauseForAnHour, strings.PauseForAnHour));
            items.Add(new TrayMenuItem(TrayCommand.PauseUntilTomorrow, strings.PauseUntilTomorrow));
        }

        items.Add(new TrayMenuItem(TrayCommand.Settings, strings.Settings));
        items.Add(TrayMenuItem.Separator);
        items.Add(new TrayMenuItem(TrayCommand.Quit, strings.Quit));

        return items;
    }

    /// <summary>Escaped for a menu label, where a single underscore marks an accelerator.</summary>
    public static string Label(string text) => text.Replace("_", "__", StringComparison.Ordinal);
}
