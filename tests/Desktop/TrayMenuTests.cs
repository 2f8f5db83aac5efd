/*
 * Menu item ids are fixed command numbers with 0 for separators; pausing swaps Pause (3) and
 * PauseUntilTomorrow (7) for Resume (4).
 */
using BrareRio.Linux.Engine;
using BrareRio.Linux.Tray;

namespace BrareRio.Tests.Desktop;

public class TrayMenuTests
{
    [Fact]
    public void Menu_items_carry_the_ids_of_their_fixed_command_numbers()
    {
        var running = TrayMenu.For(TrayStrings.English, paused: false);
        var paused = TrayMenu.For(TrayStrings.English, paused: true);

        Assert.Equal([1, 2, 0, 3, 7, 5, 0, 6], running.Select(item => item.Id));
        Assert.Equal([1, 2, 0, 4, 5, 0, 6], paused.Select(item => item.Id));
        Assert.Equal(TrayCommand.PauseUntilTomorrow, running[4].Command);
        Assert.Equal(TrayCommand.Resume, paused[3].Command);
    }
}
