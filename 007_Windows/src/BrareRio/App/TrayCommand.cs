/*
 * Tray menu actions with explicit integer values, not declaration order.
 */
namespace BrareRio.App;

internal enum TrayCommand : int
{
    OpenFolder = 0,
    OpenWindow = 1,
    PauseForAnHour = 2,
    Resume = 3,
    Settings = 4,
    Quit = 5,
    PauseUntilTomorrow = 6,
}
