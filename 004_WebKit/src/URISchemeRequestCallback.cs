namespace WebKit;

/// <summary>
/// Called for every request to a custom scheme registered on a web context. The request is
/// answered by one of its Finish methods, now or later.
/// </summary>
/// <param name="request">the #WebKitURISchemeRequest</param>
public delegate void URISchemeRequestCallback(WebKit.URISchemeRequest request);
