namespace BrareRio.Linux.Engine;

using System.Collections.Concurrent;
using BrareRio.Core.Auth;

/// <summary>
/// The refresh token, handed to the keyring when one is set and held in memory
/// otherwise.
/// </summary>
/// <remarks>
/// The file name is the one the packaged and unpackaged applications share.
/// </remarks>
public sealed class ProtectedTokenFile : ITokenStore
{
    public const string FileName = "sign-in.dat";

    /// <summary>
    /// Where the token is kept. Null where none is supplied, which keeps the token in
    /// memory only.
    /// </summary>
    public static IKeyring? Keyring { get; set; }

    public string Path { get; }

    public ProtectedTokenFile(string path)
    {
        Path = path;
    }

    public async ValueTask<string?> ReadAsync(CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        IKeyring? keyring = Keyring;
        if (keyring is not null)
        {
            return await keyring.ReadAsync(Path, cancellationToken).ConfigureAwait(false);
        }

        // The map is static and keyed by path. Instances with the same path share one token, and
        // it is gone when the process exits.
        return InMemory.TryGetValue(Path, out string? cached) ? cached : null;
    }

    public async ValueTask WriteAsync(string refreshToken, CancellationToken cancellationToken = default)
    {
        // An empty token is refused. ClearAsync is the way to remove one.
        ArgumentException.ThrowIfNullOrEmpty(refreshToken);
        cancellationToken.ThrowIfCancellationRequested();
        IKeyring? keyring = Keyring;
        if (keyring is not null)
        {
            await keyring.WriteAsync(Path, refreshToken, cancellationToken).ConfigureAwait(false);
            return;
        }

        InMemory[Path] = refreshToken;
    }

    public async ValueTask ClearAsync(CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // The in-memory copy is removed even when a keyring is set, so a token written before the
        // keyring was assigned does not linger.
        InMemory.TryRemove(Path, out _);
        IKeyring? keyring = Keyring;
        if (keyring is not null)
        {
            await keyring.ClearAsync(Path, cancellationToken).ConfigureAwait(false);
        }
    }

    private static readonly ConcurrentDictionary<string, string> InMemory = new ConcurrentDictionary<string, string>(StringComparer.Ordinal);
}
