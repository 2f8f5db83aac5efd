namespace Soup;

/// <summary>
/// Decides whether the domain should challenge the message for authentication.
/// </summary>
public delegate bool AuthDomainFilter(Soup.AuthDomain domain, Soup.ServerMessage msg);
