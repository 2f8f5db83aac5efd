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

    /// <summary>
    /// Asks the Background portal to start the program at login (or no longer), and records what
    /// the portal granted. A refused or failed request leaves the recorded state as it was.
    /// </summary>
    public async Task<StartupState> SetAsync(bool enabled)
    {
        try
        {
            // The portal answers on a request object named after the caller and the token, so
            // the answer is watched before the request is sent.
            var token = "miritia" + Guid.NewGuid().ToString("N");
            var sender = connection.UniqueName!.TrimStart(':').Replace('.', '_');
            var answer = new TaskCompletionSource<(uint Response, Dictionary<string, VariantValue> Results)>(
                TaskCreationOptions.RunContinuationsAsynchronously);
            using var watch = await connection.WatchSignalAsync(
                    Portal.Service, Portal.Path + "/request/" + sender + "/" + token,
                    "org.freedesktop.portal.Request", "Response",
                    static (message, _) =>
                    {
                        var reader = message.GetBodyReader();
                        return (reader.ReadUInt32(), reader.ReadDictionaryOfStringToVariantValue());
                    },
                    response =>
                    {
                        if (response.HasValue) answer.TrySetResult(response.Value);
                        else if (response.Exception is { } failure) answer.TrySetException(failure);
                    },
                    ObserverFlags.None,
                    false)
                .ConfigureAwait(false);

            MessageBuffer call;
            var writer = connection.GetMessageWriter();
            try
            {
                writer.WriteMethodCallHeader(Portal.Service, Portal.Path, "org.freedesktop.portal.Background",
                    "RequestBackground", "sa{sv}");
                writer.WriteString(string.Empty);
                Portal.WriteOptions(ref writer,
                [
                    new PortalOption("handle_token", token),
                    new PortalOption("reason", reason),
                    new PortalOption("autostart", enabled),
                    new PortalOption("commandline", CommandLine),
                ]);
                call = writer.CreateMessage();
            }
            finally
            {
                writer.Dispose();
            }

            await connection.CallMethodAsync(call).ConfigureAwait(false);
            var (response, results) = await answer.Task.ConfigureAwait(false);
            // Response 0 is a granted request; 1 is the user refusing, 2 anything else.
            if (response == 0)
            {
                var granted = results.TryGetValue("autostart", out var autostart)
                    && autostart.Type == VariantValueType.Bool && autostart.GetBool();
                Directory.CreateDirectory(Path.GetDirectoryName(stateFile)!);
                await File.WriteAllTextAsync(stateFile, granted ? "on" : "off").ConfigureAwait(false);
            }
        }
        catch (Exception exception) when (exception is DBusExceptionBase or InvalidOperationException or IOException or UnauthorizedAccessException)
        {
            Journal.Note("startup", Portal.Failure(exception));
        }

        return await ReadAsync().ConfigureAwait(false);
    }
}
