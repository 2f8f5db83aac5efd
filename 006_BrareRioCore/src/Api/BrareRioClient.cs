using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;
using BrareRio.Core.Auth;

namespace BrareRio.Core.Api;

/// <summary>
/// The drive's API over the session's HttpClient, whose BaseAddress is the drive. Every call
/// carries the session's access token; the drive's refusals come back as the exceptions the
/// engine tells apart (account state, sign-in, feed resync, closed upload) or as an
/// HttpRequestException with the status.
/// </summary>
public sealed partial class BrareRioClient(HttpClient http, TokenSource tokens)
{
    /// <summary>How long one call may wait for its answer, a chunk's sending aside.</summary>
    private static readonly TimeSpan CallCeiling = TimeSpan.FromMinutes(2);

    /// <summary>The refusal codes that name the account's state rather than the request.</summary>
    private static readonly string[] AccountStates =
        ["quota_exceeded", "account_restricted", AccountStateException.GraceDownloadExpired, "storage_not_ready", "signed_out"];

    public Task<AccountInfo> GetAccountAsync(CancellationToken cancellationToken)
        => ReadAsync(() => new(HttpMethod.Get, "api/v1/account"), ApiJson.Default.AccountInfo, cancellationToken);

    public Task<DriveEntry> GetRootAsync(CancellationToken cancellationToken)
        => ReadAsync(() => new(HttpMethod.Get, "api/v1/entries/root"), ApiJson.Default.DriveEntry, cancellationToken);

    /// <summary>One page of the changelog after <paramref name="cursor"/> (from the start when null).</summary>
    public Task<ChangePage> GetChangesAsync(string? cursor, int limit, CancellationToken cancellationToken)
        => ReadAsync(() => new(HttpMethod.Get, $"api/v1/changes?limit={limit}"
            + (cursor is null ? "" : "&cursor=" + Uri.EscapeDataString(cursor))), ApiJson.Default.ChangePage, cancellationToken);

    /// <summary>The changelog page after page, until the drive has no more.</summary>
    public async IAsyncEnumerable<ChangePage> ReadChangesAsync(string? cursor, int pageSize,
        [EnumeratorCancellation] CancellationToken cancellationToken)
    {
        while (true)
        {
            var page = await GetChangesAsync(cursor, pageSize, cancellationToken).ConfigureAwait(false);
            yield return page;
            if (!page.HasMore || page.Cursor is null) yield break;
            cursor = page.Cursor;
        }
    }

    /// <summary>A new folder; 409 when the parent already holds the name.</summary>
    public Task<DriveEntry> CreateFolderAsync(Guid parentId, string name, CancellationToken cancellationToken)
        => ReadAsync(() => new(HttpMethod.Post, "api/v1/folders")
        {
            Content = Json(new JsonObject { ["parent_id"] = parentId, ["name"] = name }),
        }, ApiJson.Default.DriveEntry, cancellationToken);

    /// <summary>Renames and/or moves an entry at the revision the caller knows; 412 when it is stale.</summary>
    public Task<DriveEntry> UpdateEntryAsync(Guid id, long revision, string? newName, Guid? newParentId,
        CancellationToken cancellationToken)
        => ReadAsync(() =>
        {
            var change = new JsonObject();
            if (newName is not null) change["name"] = newName;
            if (newParentId is { } parent) change["parent_id"] = parent;
            var request = new HttpRequestMessage(HttpMethod.Patch, $"api/v1/entries/{id}") { Content = Json(change) };
            request.Headers.IfMatch.Add(new EntityTagHeaderValue($"\"{revision}\""));
            return request;
        }, ApiJson.Default.DriveEntry, cancellationToken);

    /// <summary>Moves an entry to the trash; 404 when the drive no longer has it.</summary>
    public async Task TrashEntryAsync(Guid id, CancellationToken cancellationToken)
    {
        using var answer = await SendAsync(() => new(HttpMethod.Delete, $"api/v1/entries/{id}"),
            HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false);
    }

    public Task<ShareLink> CreateShareLinkAsync(Guid entryId, CancellationToken cancellationToken)
        => ReadAsync(() => new(HttpMethod.Post, $"api/v1/entries/{entryId}/links"), ApiJson.Default.ShareLink,
            cancellationToken);

    private static StringContent Json(JsonNode body) => new(body.ToJsonString(), Encoding.UTF8, "application/json");

    /// <summary>
    /// Reads one call's answer within its own ceiling (the session's HttpClient has none), so a drive
    /// that stops answering reads as a network failure rather than a wait without end.
    /// </summary>
    private async Task<T> ReadAsync<T>(Func<HttpRequestMessage> build, JsonTypeInfo<T> type, CancellationToken cancellationToken,
        TimeSpan? ceiling = null)
    {
        using var limit = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        limit.CancelAfter(ceiling ?? CallCeiling);
        try
        {
            using var answer = await SendAsync(build, HttpCompletionOption.ResponseContentRead, limit.Token).ConfigureAwait(false);
            return await answer.Content.ReadFromJsonAsync(type, limit.Token).ConfigureAwait(false)
                ?? throw new JsonException($"the drive answered no {typeof(T).Name}");
        }
        catch (OperationCanceledException timedOut) when (!cancellationToken.IsCancellationRequested)
        {
            throw new HttpRequestException("the drive did not answer in time", timedOut);
        }
    }

    /// <summary>
    /// Sends with the session's access token. A 401 refreshes the token and sends once more; a
    /// second one means the drive no longer takes this sign-in.
    /// </summary>
    private async Task<HttpResponseMessage> SendAsync(Func<HttpRequestMessage> build, HttpCompletionOption completion,
        CancellationToken cancellationToken)
    {
        for (var attempt = 0; ; attempt++)
        {
            var token = await tokens.GetAccessTokenAsync(cancellationToken).ConfigureAwait(false)
                ?? throw new SignedOutException("no sign-in for the drive");
            using var request = build();
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var answer = await http.SendAsync(request, completion, cancellationToken).ConfigureAwait(false);
            if (answer.IsSuccessStatusCode) return answer;
            using (answer)
            {
                if (answer.StatusCode == HttpStatusCode.Unauthorized && attempt == 0)
                {
                    tokens.Refused(token);
                    continue;
                }
                throw await RefusalAsync(answer, cancellationToken).ConfigureAwait(false);
            }
        }
    }

    /// <summary>The exception a refusal stands for, after the code in its body ({"error": "..."}).</summary>
    private static async Task<Exception> RefusalAsync(HttpResponseMessage answer, CancellationToken cancellationToken)
    {
        string? code = null;
        try
        {
            code = JsonNode.Parse(await answer.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false))?["error"]
                ?.GetValue<string>();
        }
        catch (Exception error) when (error is JsonException or InvalidOperationException)
        {
            // a body that is not the drive's JSON names no code
        }
        var said = $"{(int)answer.StatusCode} {code ?? answer.ReasonPhrase}";
        return code switch
        {
            "resync_required" => new ResyncRequiredException(said),
            "catalog_restored" => new CatalogRestoredException(said),
            "upload_closed" => new UploadClosedException(said),
            _ when AccountStates.Contains(code) => new AccountStateException(code!, said),
            _ when answer.StatusCode == HttpStatusCode.Unauthorized => new SignedOutException(said),
            _ => new HttpRequestException(said, null, answer.StatusCode),
        };
    }
}
