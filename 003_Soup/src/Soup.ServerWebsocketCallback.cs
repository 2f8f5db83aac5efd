namespace Soup;

/// <summary>
/// Receives a WebSocket connection made to a registered path.
/// </summary>
public delegate void ServerWebsocketCallback(Soup.Server server, Soup.ServerMessage msg, string path, Soup.WebsocketConnection connection);
