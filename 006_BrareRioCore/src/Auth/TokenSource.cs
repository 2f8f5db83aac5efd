namespace BrareRio.Core.Auth;

/// <summary>
/// A session's tokens: the access token while it holds, a refresh when it no longer does, and the
/// refresh token kept in the store. <see cref="Ended"/> fires when the issuer refuses the refresh.
/// </summary>
public sealed class TokenSource(OidcClient oidc, ITokenStore store) : IDisposable
{
    /// <summary>An access token this close to its expiry is refreshed before use.</summary>
    private static readonly TimeSpan Margin = TimeSpan.FromMinutes(1);

    private readonly SemaphoreSlim _gate = new(1, 1);
    private TokenSet? _current;

    public event EventHandler? Ended;

    /// <summary>Takes a fresh sign-in's tokens, keeping its refresh token in the store.</summary>
    public async Task AdoptAsync(TokenSet obtained, CancellationToken cancellationToken)
    {
        await _gate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            _current = obtained;
            if (obtained.RefreshToken is { } refresh) await store.WriteAsync(refresh, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>A valid access token, refreshed if needed; null when no sign-in is stored.</summary>
    public async Task<string?> GetAccessTokenAsync(CancellationToken cancellationToken)
    {
        await _gate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            if (_current is { } held && held.ExpiresAt > DateTimeOffset.UtcNow + Margin) return held.AccessToken;
            var refresh = _current?.RefreshToken ?? await store.ReadAsync(cancellationToken).ConfigureAwait(false);
            if (refresh is null) return null;
            TokenSet fresh;
            try
            {
                fresh = await oidc.RefreshAsync(refresh, cancellationToken).ConfigureAwait(false);
            }
            catch (SignedOutException)
            {
                _current = null;
                await store.ClearAsync(cancellationToken).ConfigureAwait(false);
                Ended?.Invoke(this, EventArgs.Empty);
                throw;
            }
            // An issuer that does not rotate refresh tokens keeps the one it was given.
            if (fresh.RefreshToken is { } rotated && rotated != refresh)
                await store.WriteAsync(rotated, cancellationToken).ConfigureAwait(false);
            _current = fresh with { RefreshToken = fresh.RefreshToken ?? refresh };
            return fresh.AccessToken;
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>The drive turned this access token down: the next call refreshes.</summary>
    internal void Refused(string accessToken)
    {
        if (_current is { } held && held.AccessToken == accessToken) _current = held with { ExpiresAt = DateTimeOffset.MinValue };
    }

    public void Dispose() => _gate.Dispose();
}
