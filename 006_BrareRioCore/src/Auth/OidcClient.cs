using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Serialization;

namespace BrareRio.Core.Auth;

/// <summary>Where the issuer signs in and hands out tokens, as its discovery document says.</summary>
public sealed record OidcEndpoints
{
    [JsonPropertyName("authorization_endpoint")]
    public required Uri Authorization { get; init; }

    [JsonPropertyName("token_endpoint")]
    public required Uri Token { get; init; }

    [JsonPropertyName("userinfo_endpoint")]
    public Uri? UserInfo { get; init; }
}

/// <summary>What a grant gave: the access token, until when it holds, and the refresh token if any.</summary>
public sealed record TokenSet(string AccessToken, string? RefreshToken, DateTimeOffset ExpiresAt);

/// <summary>The token endpoint's answer.</summary>
internal sealed record TokenAnswer
{
    [JsonPropertyName("access_token")]
    public required string AccessToken { get; init; }

    [JsonPropertyName("refresh_token")]
    public string? RefreshToken { get; init; }

    [JsonPropertyName("expires_in")]
    public long ExpiresIn { get; init; }
}

/// <summary>The user's profile as the issuer's userinfo endpoint gives it.</summary>
public sealed record ProfileInfo
{
    [JsonPropertyName("email")]
    public string? Email { get; init; }

    [JsonPropertyName("name")]
    public string? Name { get; init; }

    /// <summary>The picture's address, on the issuer's own host.</summary>
    [JsonPropertyName("picture")]
    public string? Picture { get; init; }
}

[JsonSerializable(typeof(OidcEndpoints))]
[JsonSerializable(typeof(TokenAnswer))]
[JsonSerializable(typeof(ProfileInfo))]
internal sealed partial class AuthJson : JsonSerializerContext
{
}

/// <summary>An OpenID Connect client of the issuer: discovery, and the code and refresh grants.</summary>
public sealed class OidcClient(HttpClient http, OidcEndpoints endpoints, string clientId)
{
    /// <summary>Reads the issuer's /.well-known/openid-configuration.</summary>
    public static async Task<OidcEndpoints> DiscoverAsync(HttpClient http, Uri issuer, CancellationToken cancellationToken)
    {
        var address = new Uri(issuer.AbsoluteUri.TrimEnd('/') + "/.well-known/openid-configuration");
        using var answer = await http.GetAsync(address, cancellationToken).ConfigureAwait(false);
        answer.EnsureSuccessStatusCode();
        return await answer.Content.ReadFromJsonAsync(AuthJson.Default.OidcEndpoints, cancellationToken).ConfigureAwait(false)
            ?? throw new InvalidOperationException("the issuer's discovery document is empty");
    }

    internal Task<TokenSet> RedeemAsync(string code, string verifier, Uri redirect, CancellationToken cancellationToken)
        => GrantAsync(new()
        {
            ["grant_type"] = "authorization_code",
            ["code"] = code,
            ["code_verifier"] = verifier,
            ["redirect_uri"] = redirect.AbsoluteUri,
        }, cancellationToken);

    internal Task<TokenSet> RefreshAsync(string refreshToken, CancellationToken cancellationToken)
        => GrantAsync(new() { ["grant_type"] = "refresh_token", ["refresh_token"] = refreshToken }, cancellationToken);

    /// <summary>A grant the issuer turns down (400 or 401) ends the sign-in it came from.</summary>
    private async Task<TokenSet> GrantAsync(Dictionary<string, string> form, CancellationToken cancellationToken)
    {
        form["client_id"] = clientId;
        using var answer = await http.PostAsync(endpoints.Token, new FormUrlEncodedContent(form), cancellationToken)
            .ConfigureAwait(false);
        if (answer.StatusCode is HttpStatusCode.BadRequest or HttpStatusCode.Unauthorized)
            throw new SignedOutException($"the issuer refused the {form["grant_type"]} grant");
        answer.EnsureSuccessStatusCode();
        var token = await answer.Content.ReadFromJsonAsync(AuthJson.Default.TokenAnswer, cancellationToken).ConfigureAwait(false)
            ?? throw new InvalidOperationException("the issuer answered no token");
        return new TokenSet(token.AccessToken, token.RefreshToken, DateTimeOffset.UtcNow.AddSeconds(token.ExpiresIn));
    }
}
