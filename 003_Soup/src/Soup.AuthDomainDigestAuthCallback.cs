namespace Soup;

/// <summary>
/// Returns the encoded password for username, or null when the user is unknown.
/// </summary>
public delegate string? AuthDomainDigestAuthCallback(Soup.AuthDomain domain, Soup.ServerMessage msg, string username);
