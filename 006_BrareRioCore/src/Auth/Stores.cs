namespace BrareRio.Core.Auth;

/// <summary>Where a session's refresh token is kept between runs.</summary>
public interface ITokenStore
{
    public ValueTask<string?> ReadAsync(CancellationToken cancellationToken = default);

    public ValueTask WriteAsync(string refreshToken, CancellationToken cancellationToken = default);

    public ValueTask ClearAsync(CancellationToken cancellationToken = default);
}

/// <summary>The desktop's secret store, keyed by the token file's path.</summary>
public interface IKeyring
{
    public Task<string?> ReadAsync(string key, CancellationToken cancellationToken);

    public Task WriteAsync(string key, string secret, CancellationToken cancellationToken);

    public Task ClearAsync(string key, CancellationToken cancellationToken);
}

/// <summary>Who ended the sign-in: the user signing out, or the server refusing it.</summary>
public enum SignedOutBy
{
    User,
    Server,
}

/// <summary>The session holds no valid sign-in any more.</summary>
public sealed class SignedOutException(string message) : Exception(message);

/// <summary>The user turned the browser sign-in down.</summary>
public sealed class SignInAbandonedException(string message) : Exception(message);
