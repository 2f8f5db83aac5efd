using System.Text.Json;
using BrareRio.Linux.Engine;
using BrareRio.Linux.Keyring;

namespace BrareRio.Linux.App;

/// <summary>
/// <c>miritia-drive --export-debug [PATH]</c>: the archive the About page exports, written with no
/// window and no display, from the engine's state as it lies on disk. The engine is read, never
/// started.
/// </summary>
public static class DebugExport
{
    public const int Written = 0;
    public const int Failed = 1;

    /// <summary>
    /// Writes the archive to <paramref name="destination"/> (a file, or a folder to put it in;
    /// the working folder when there is none), says where on <paramref name="output"/>, and
    /// returns the exit code. <paramref name="settings"/> are the program's own unless given.
    /// </summary>
    public static int Run(string? destination, TextWriter output, SyncSettings? settings = null)
    {
        ArgumentNullException.ThrowIfNull(output);
        var path = Path.GetFullPath(destination ?? ".");
        if (destination is null || Directory.Exists(path))
            path = Path.Combine(path, DiagnosticExport.SuggestedName(DateTimeOffset.Now));

        try
        {
            // The same keyring and startup switch the program uses, so the archive reports them.
            ProtectedTokenFile.Keyring = new SecretKeyring(Installation.Current.CredentialTarget);
            StartupRegistration.Switch = Shell.StartupSwitch(null);
            using var service = new SyncService(settings ?? Shell.ExportSettings(), null);
            service.ReadLeftOnDisk();
            // The page's own export, with the path given in place of the save panel.
            var bridge = new WebBridge(service, GtkDesktop.Instance, null, StartupRegistration.Switch)
            {
                PickSaveFile = _ => Task.FromResult<string?>(path),
            };
            var reply = bridge.HandleAsync("""{"id":"export","kind":"export-diagnostics"}""").GetAwaiter().GetResult();
            using var answer = JsonDocument.Parse(reply ?? "{}");
            if (answer.RootElement.TryGetProperty("error", out var error) && error.ValueKind == JsonValueKind.String)
            {
                output.WriteLine($"{path}: {error.GetString()}");
                return Failed;
            }
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or InvalidOperationException or JsonException)
        {
            output.WriteLine($"{path}: {exception.GetType().Name}");
            return Failed;
        }

        output.WriteLine(path);
        return Written;
    }
}
