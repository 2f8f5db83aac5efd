namespace BrareRio.Linux.Engine;

using BrareRio.Core.Auth;

/// <summary>
/// Where the sign-in lives. Kept apart from the folder the files themselves sit in, so
/// a future change of that folder leaves the sign-in where it was.
/// </summary>
public static class SignInPlace
{
    /// <summary>
    /// The folder the settings sit in: on Linux the per-user local-application-data
    /// folder the engine's caller already resolved.
    /// </summary>
    public static string Folder(string unpackaged) => unpackaged;

    /// <summary>
    /// Carries the sign-in from <paramref name="from"/>'s refresh token to
    /// <paramref name="to"/>, then clears the source.
    /// </summary>
    /// <returns>True if anything was moved; false if the source held no sign-in.</returns>
    /// <remarks>
    /// Honours the token already at the destination rather than overwriting it.
    /// </remarks>
    public static async Task<bool> MoveAsync(ITokenStore from, ITokenStore to, CancellationToken cancellationToken = default)
    {
        System.ArgumentNullException.ThrowIfNull(from);
        System.ArgumentNullException.ThrowIfNull(to);

        // A missing source token returns false and leaves the destination untouched.
        string? legacy = await from.ReadAsync(cancellationToken).ConfigureAwait(false);
        if (legacy is null)
        {
            return false;
        }

        // A token already at the destination wins, and the source's token is then discarded.
        if (await to.ReadAsync(cancellationToken).ConfigureAwait(false) is null)
        {
            await to.WriteAsync(legacy, cancellationToken).ConfigureAwait(false);
        }

        // Clearing comes last, so if reading or writing the destination throws, the source still
        // holds its token for another attempt.
        await from.ClearAsync(cancellationToken).ConfigureAwait(false);
        return true;
    }
}
