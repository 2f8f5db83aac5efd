using BrareRio.Linux.Engine;
using Tmds.DBus.Protocol;

namespace BrareRio.Linux.Portals;

/// <summary>
/// Starting with the login, recorded in a state file.
/// </summary>
public sealed class BackgroundStartup(DBusConnection connection, string stateFile, string reason) : IStartupSwitch
{
    /// <summary>The command line the program is started with at login.</summary>
    public static readonly IReadOnlyList<string> CommandLine =
        ["miritia-drive", "--background"];

    public Task<StartupState> ReadAsync()
    {
        try
        {
            // Only the exact text "on", after trimming whitespace, counts as on. A missing file
            // reads as off with no error.
            return Task.FromResult(new StartupState(File.Exists(stateFile) && File.ReadAllText(stateFile).Trim() == "on", false));
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            // An unreadable file also reads as off, but with the second flag set, unlike the
            // missing-file case.
            return Task.FromResult(new StartupState(false, true));
        }
    }
}
