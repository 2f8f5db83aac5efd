using System.Net;

namespace BrareRio.Linux.Engine;

/// <summary>
/// Back the engine's proxy answers with the operating system's
/// settings.
/// </summary>
public static class SystemProxy
{
    /// <summary>
    /// Answer proxy authentication with the signed-in account's own
    /// credentials.
    /// </summary>
    public static void AnswerWithWindowsCredentials() =>
        HttpClient.DefaultProxy.Credentials = CredentialCache.DefaultCredentials;
}
