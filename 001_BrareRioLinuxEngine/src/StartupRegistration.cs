using System.Runtime.CompilerServices;

namespace BrareRio.Linux.Engine;

/// <summary>
///     Whether the session opens with Miritia Drive, and whether the switch for it
///     is locked.
/// </summary>
public readonly record struct StartupState(bool Enabled, bool Locked);

/// <summary>What the startup row shows and does.</summary>
public static class StartupRegistration
{
    /// <summary>The application id.</summary>
    public const string AppId = "com.brarerio.Drive";

    /// <summary>The platform's standard config home (XDG §3); falls back to <c>~/.config</c>.</summary>
    private static string ConfigHome()
    {
        // An absolute value wins, otherwise the freedesktop home on the profile.
        var chosen = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        // A relative XDG_CONFIG_HOME is ignored, as the XDG base directory rules require, and the
        // profile's .config is used instead.
        return chosen is { Length: > 0 } && Path.IsPathFullyQualified(chosen)
            ? chosen
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                ".config");
    }

    /// <summary>The switch in use.</summary>
    public static IStartupSwitch? Switch { get; set; }

    /// <summary>The switch for a platform that cannot flip the entry: always off and locked.</summary>
    public sealed class Unavailable : IStartupSwitch
    {
        public static Unavailable Instance { get; } = new();

        public Task<StartupState> ReadAsync()
        {
            // Reported as locked so the switch cannot be flipped. SetAsync ignores the request and
            // returns this same state.
            return Task.FromResult(new StartupState(false, true));
        }

        public Task<StartupState> SetAsync(bool enabled)
        {
            return ReadAsync();
        }
    }

    /// <summary>
    ///     The GNOME switch: one visible XDG desktop entry. Presence means on,
    ///     deleting it means off.
    /// </summary>
    public sealed class AutostartFile(string path, string command) : IStartupSwitch
    {
        public string Path { get; } = path;

        /// <summary>Enabled = the entry exists and is not Hidden; locked only when it cannot be read.</summary>
        public Task<StartupState> ReadAsync()
        {
            try
            {
                // A Hidden=true line on any line, in any case, counts as off even though the file
                // exists.
                var enabled = File.Exists(Path)
                              && !File.ReadLines(Path).Any(line =>
                                  line.Trim().Equals("Hidden=true", StringComparison.OrdinalIgnoreCase));
                return Task.FromResult(new StartupState(enabled, false));
            }
            catch (Exception error) when (error is IOException or UnauthorizedAccessException)
            {
                // An unreadable entry is reported as off and locked rather than guessed at.
                return Task.FromResult(new StartupState(false, true));
            }
        }

        public Task<StartupState> SetAsync(bool enabled)
        {
            try
            {
                if (enabled)
                {
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path)!);
                    // The entry is written beside its final path and then renamed over it, so a
                    // reader never sees a half-written entry.
                    var staging = Path + ".new";
                    // Written to a staging file, then moved into place; presence is what "on" means.
                    string[] lines =
                    [
                        "[Desktop Entry]",
                        "Type=Application",
                        "Name=Miritia Drive",
                        "Exec=" + command,
                        "Icon=com.brarerio.Drive",
                        "X-GNOME-Autostart-enabled=true",
                        ""
                    ];
                    // The trailing empty element makes the file end with a newline.
                    File.WriteAllText(staging, string.Join('\n', lines));
                    File.Move(staging, Path, true);
                }
                else File.Delete(Path);
            }
            catch (Exception error) when (error is IOException or UnauthorizedAccessException)
            {
                Journal.Note("startup", error);
            }
            // The result is re-read from disk, so a failed write reports the state that actually
            // holds.
            return ReadAsync();
        }
    }
}
