namespace Soup;

/// <summary>
/// Checks whether the message is authenticated as username.
/// </summary>
public delegate bool AuthDomainGenericAuthCallback(Soup.AuthDomain domain, Soup.ServerMessage msg, string username);
