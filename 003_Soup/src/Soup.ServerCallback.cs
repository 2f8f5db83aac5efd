namespace Soup;

/// <summary>
/// Handles a request to a registered path. query is null when the URI has none.
/// </summary>
public delegate void ServerCallback(Soup.Server server, Soup.ServerMessage msg, string path, GLib.HashTable? query);
