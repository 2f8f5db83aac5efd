/*
 * Keeps a refresh token in the desktop's secret store by running secret-tool, with the attribute
 * target set to the given value. It uses lookup to read, store to write and clear to remove. Each
 * call goes through RunAsync, which starts the process, passes the secret on standard input when
 * writing, and returns the exit code with standard output. A missing secret-tool shows as code -1,
 * so reading then gives null and clearing does nothing, while writing throws.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace BrareRio.Core.Auth;

/// <summary>
/// The sign-in an earlier release kept under a credential target. On Linux that is the Secret
/// Service item carrying the target, reached through secret-tool; where secret-tool is missing
/// there is no such item to move.
/// </summary>
public sealed class WindowsCredentialStore(string target) : ITokenStore
{
    public async ValueTask<string?> ReadAsync(CancellationToken cancellationToken = default)
    {
        var (code, output) = await RunAsync(null, cancellationToken, "lookup", "target", target).ConfigureAwait(false);
        // A nonzero code or an empty output both read as no token stored.
        return code == 0 && output.Length > 0 ? output : null;
    }

    public async ValueTask WriteAsync(string refreshToken, CancellationToken cancellationToken = default)
    {
        // The label is set to the target as well, and the secret itself goes on standard input,
        // not in the argument list.
        var (code, _) = await RunAsync(refreshToken, cancellationToken, "store", "--label=" + target, "target", target)
            .ConfigureAwait(false);
        if (code != 0) throw new InvalidOperationException($"secret-tool store ended with {code}");
    }

    public async ValueTask ClearAsync(CancellationToken cancellationToken = default)
        => await RunAsync(null, cancellationToken, "clear", "target", target).ConfigureAwait(false);

    private static async Task<(int Code, string Output)> RunAsync(string? input, CancellationToken cancellationToken,
        params string[] arguments)
    {
        var start = new ProcessStartInfo("secret-tool")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        foreach (var argument in arguments) start.ArgumentList.Add(argument);
        Process? process;
        try
        {
            // Win32Exception is how Process.Start reports that the program could not be started,
            // for instance when secret-tool is not installed.
            process = Process.Start(start);
        }
        catch (Win32Exception)
        {
            return (-1, "");
        }
        if (process is null) return (-1, "");
        using (process)
        {
            if (input is not null) await process.StandardInput.WriteAsync(input).ConfigureAwait(false);
            // Standard input is closed even when nothing was written, so secret-tool sees the end
            // of its input and does not wait for more.
            process.StandardInput.Close();
            // Output is read to its end before waiting for exit, so a full output pipe cannot hold
            // the process back.
            var output = await process.StandardOutput.ReadToEndAsync(cancellationToken).ConfigureAwait(false);
            await process.WaitForExitAsync(cancellationToken).ConfigureAwait(false);
            return (process.ExitCode, output);
        }
    }
}
