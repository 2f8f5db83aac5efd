/*
 * Fetches the signed-in user's profile. It first reads the issuer's discovery document for the
 * userinfo address, then takes an access token from TokenSource, which may refresh it. The token
 * goes out as a Bearer header, and the reply is parsed with the generated JSON context.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace BrareRio.Core.Auth;

/// <summary>The issuer's account service: the signed-in user's profile.</summary>
public sealed class MiritiaIdClient(HttpClient http, TokenSource tokens)
{
    /// <summary>The profile from the issuer's userinfo endpoint; null when the issuer names none.</summary>
    public async Task<ProfileInfo?> GetProfileAsync(Uri issuer, CancellationToken cancellationToken)
    {
        var endpoints = await OidcClient.DiscoverAsync(http, issuer, cancellationToken).ConfigureAwait(false);
        if (endpoints.UserInfo is not { } address) return null;
        // Discovery comes first, so an issuer without a userinfo endpoint answers null without
        // asking for a token. Without a stored sign-in this throws SignedOutException.
        var token = await tokens.GetAccessTokenAsync(cancellationToken).ConfigureAwait(false)
            ?? throw new SignedOutException("no sign-in to read the profile with");
        using var request = new HttpRequestMessage(HttpMethod.Get, address);
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        using var answer = await http.SendAsync(request, cancellationToken).ConfigureAwait(false);
        answer.EnsureSuccessStatusCode();
        return await answer.Content.ReadFromJsonAsync(AuthJson.Default.ProfileInfo, cancellationToken).ConfigureAwait(false);
    }
}
