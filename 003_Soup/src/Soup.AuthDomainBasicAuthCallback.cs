namespace Soup;

/// <summary>
/// Checks a Basic username and password.
/// </summary>
public delegate bool AuthDomainBasicAuthCallback(Soup.AuthDomain domain, Soup.ServerMessage msg, string username, string password);
