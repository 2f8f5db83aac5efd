/*
 * Runs a browser sign-in with an authorization code and PKCE. SignInAsync opens a TCP listener on
 * a free loopback port, builds the authorization address with that port as the redirect, and opens
 * the system browser on it. HearAsync reads each incoming connection, answers with a short page to
 * close and hands back the request's query. Connections that stay silent or carry another state
 * are skipped. The first answer with the matching state either throws on a refusal or is redeemed
 * through the OIDC client with the same verifier and redirect. The listener is stopped on every
 * way out.
 */
using System.Buffers.Text;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace BrareRio.Core.Auth;

/// <summary>
/// The browser sign-in: an authorization code with PKCE, brought back to a listener on
/// 127.0.0.1, the system browser opened on the issuer's page the way .NET opens a link.
/// </summary>
public sealed class LoopbackSignIn(OidcClient oidc, OidcEndpoints endpoints, string clientId)
{
    /// <summary>The OpenID Connect prompt ("login" asks for the credentials again); none when null.</summary>
    public string? Prompt { get; init; }

    /// <summary>
    /// Returns the tokens of the redeemed code. Throws SignInAbandonedException when the user turns
    /// access down in the browser, and InvalidOperationException on any other issuer error or an
    /// answer with no code. The caller's token ends the wait for the browser.
    /// </summary>
    public async Task<TokenSet> SignInAsync(IReadOnlyList<string> scopes, string deviceName, CancellationToken cancellationToken)
    {
        // Port 0 lets the system pick a free port. The chosen port is read back from
        // LocalEndpoint, so the redirect can only be built after Start.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            var redirect = new Uri($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/");
            // 32 random bytes give a 43-character Base64Url verifier. Only its SHA-256 hash
            // travels through the browser, and the verifier itself goes with the code to the token
            // endpoint. The state ties the browser's answer to this call.
            var verifier = Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(32));
            var state = Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(16));
            var query = new Dictionary<string, string?>
            {
                ["response_type"] = "code",
                ["client_id"] = clientId,
                ["redirect_uri"] = redirect.AbsoluteUri,
                ["scope"] = string.Join(' ', scopes),
                ["state"] = state,
                ["code_challenge"] = Base64Url.EncodeToString(SHA256.HashData(Encoding.ASCII.GetBytes(verifier))),
                ["code_challenge_method"] = "S256",
                ["prompt"] = Prompt,
                ["device_name"] = deviceName,
            };
            // Joins with & when the authorization address already has a query, else with ?. Pairs
            // whose value is null, such as prompt when Prompt is unset, are left out, and every
            // value is escaped.
            var page = endpoints.Authorization.AbsoluteUri + (endpoints.Authorization.Query.Length > 0 ? "&" : "?")
                + string.Join('&', query.Where(p => p.Value is not null)
                    .Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value!)));
            // UseShellExecute hands the address to the system's default handler. The returned
            // Process, if any, is disposed at once because nothing waits on it.
            Process.Start(new ProcessStartInfo(page) { UseShellExecute = true })?.Dispose();
            // Only a matching answer, an exception or the caller's cancellation leaves this loop.
            while (true)
            {
                using var caller = await listener.AcceptTcpClientAsync(cancellationToken).ConfigureAwait(false);
                // A connection the browser opens ahead and leaves silent is dropped after a while.
                using var patience = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                patience.CancelAfter(TimeSpan.FromSeconds(10));
                System.Collections.Specialized.NameValueCollection answer;
                // The filter lets only the ten-second limit be caught here, and the loop goes on
                // to the next connection. A cancellation by the caller passes through and ends the
                // sign-in.
                try
                {
                    answer = await HearAsync(caller.GetStream(), patience.Token).ConfigureAwait(false);
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                {
                    continue;
                }
                // Anything without this sign-in's state (a favicon, a stray tab) is not the answer.
                if (answer["state"] != state) continue;
                // The state check comes first, so a refusal is believed only from a request with
                // this sign-in's state. Any other error, or an answer with neither code nor error,
                // falls to the next check.
                if (answer["error"] is "access_denied")
                    throw new SignInAbandonedException("the sign-in was turned down in the browser");
                if (answer["code"] is not { } code)
                    throw new InvalidOperationException($"the issuer refused the sign-in: {answer["error"]}");
                // A grant the token endpoint turns down with 400 or 401 comes back from the client
                // as SignedOutException.
                return await oidc.RedeemAsync(code, verifier, redirect, cancellationToken).ConfigureAwait(false);
            }
        }
        finally
        {
            // Frees the port after success, refusal, failure and cancellation alike.
            listener.Stop();
        }
    }

    /// <summary>Reads the browser's request, answers with a page to close, and returns its query.</summary>
    private static async Task<System.Collections.Specialized.NameValueCollection> HearAsync(Stream stream,
        CancellationToken cancellationToken)
    {
        // leaveOpen keeps the network stream usable for the reply after the reader is disposed.
        // ASCII fits the request line and headers, where the query is still percent-encoded.
        using var reader = new StreamReader(stream, Encoding.ASCII, false, 1024, leaveOpen: true);
        // Only the request line is kept. The header lines are read and dropped up to the blank
        // line that ends them, so the reply is written only after the request is in. A closed
        // stream gives null, which ends both reads.
        var line = await reader.ReadLineAsync(cancellationToken).ConfigureAwait(false) ?? "";
        while (!string.IsNullOrEmpty(await reader.ReadLineAsync(cancellationToken).ConfigureAwait(false)))
        {
        }
        // For a request line such as GET /?code=abc&state=xyz HTTP/1.1, the second word is the
        // target. A line with fewer than two words falls back to /, which gives an empty query.
        var target = line.Split(' ') is [_, var path, ..] ? path : "/";
        var body = Encoding.UTF8.GetBytes("<!doctype html><meta charset=utf-8><title>Miritia Drive</title>"
            + "<p>Vous pouvez fermer cette page et revenir à Miritia Drive.</p>");
        // Content-Length with Connection: close lets the browser show the whole page without
        // waiting for more from this connection.
        var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/html; charset=utf-8\r\n"
            + $"Content-Length: {body.Length}\r\nConnection: close\r\n\r\n");
        await stream.WriteAsync(head, cancellationToken).ConfigureAwait(false);
        await stream.WriteAsync(body, cancellationToken).ConfigureAwait(false);
        // For /?code=abc&state=xyz the mark is at 1, and code=abc&state=xyz is parsed with its
        // values decoded. A target without ? gives an empty collection, whose state is null and
        // never matches.
        var mark = target.IndexOf('?');
        return HttpUtility.ParseQueryString(mark < 0 ? "" : target[(mark + 1)..]);
    }
}
