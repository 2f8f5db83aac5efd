namespace BrareRio.Linux.Tray;

/// <summary>
/// What a tray menu item asks for. The numbers are the item ids the menu hands out less one, so
/// existing numbers are never renumbered; a new command takes the next free value.
/// </summary>
public enum TrayCommand
{
    OpenFolder = 0,
    OpenWindow = 1,
    PauseForAnHour = 2,
    Resume = 3,
    Settings = 4,
    Quit = 5,
    /// <summary>Added after Quit, which is why it is not next to PauseForAnHour.</summary>
    PauseUntilTomorrow = 6,
}
