// Stand-in for the drive's API (not the real service), under /api/v1 for a signed-in bearer:
// the account, the entry tree with revisions, the changelog with cursors, folders, rename and
// move checked against the revision (If-Match), trash, share links, chunked resumable upload
// sessions, ranged downloads of any version, the list of share links; and the anonymous
// /api/public/v1/status.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Net.Http.Headers;

public static class Drive
{
    public sealed record FolderAsk(Guid ParentId, string Name);
    public sealed record EntryChange(string? Name, Guid? ParentId);
    public sealed record UploadAsk(Guid ParentId, string Name, long Size, DateTimeOffset Mtime, Guid? BaseVersionId);

    public static void Map(WebApplication app, Store store)
    {
        store.Entries[store.Root.Id] = store.Root;
        var api = app.MapGroup("/api/v1").AddEndpointFilter(async (context, next) =>
            store.Bearer(context.HttpContext.Request) is null ? Refused(401, "invalid_token") : await next(context));

        api.MapGet("/account", (HttpRequest request) =>
        {
            lock (store.Gate)
            {
                var used = store.Used;
                var over = used > store.Quota;
                return Results.Json(new
                {
                    user = new { id = store.Owner.Id, email = store.Owner.Email, name = store.Owner.Name,
                        account_url = $"{request.Scheme}://{request.Host}/account" },
                    tenant = new { id = store.TenantId, state = "active", quota_bytes = store.Quota,
                        plan = new { id = "standard", names = new Dictionary<string, string> { ["fr"] = "Standard", ["en"] = "Standard" } } },
                    usage = new { used_bytes = used, available_bytes = Math.Max(0, store.Quota - used) },
                    access = new { read = true, write = !over, delete = true, download = true },
                    trash = new { retention_seconds = 30 * 86400 },
                    over_quota = over,
                });
            }
        });

        api.MapGet("/entries/root", () => { lock (store.Gate) return Results.Json(View(store.Root)); });

        api.MapGet("/changes", (string? cursor, int? limit) =>
        {
            lock (store.Gate)
            {
                var from = 0;
                if (cursor is not null)
                {
                    var parts = cursor.Split('.');
                    if (parts.Length != 2 || !int.TryParse(parts[1], out from) || from < 0 || from > store.Feed.Count)
                        return Refused(410, "resync_required");
                    if (parts[0] != store.Epoch) return Refused(410, "catalog_restored");
                }
                var page = store.Feed.Skip(from).Take(Math.Clamp(limit ?? 500, 1, 1000)).ToList();
                var next = from + page.Count;
                return Results.Json(new { changes = page, cursor = $"{store.Epoch}.{next}", has_more = next < store.Feed.Count });
            }
        });

        api.MapPost("/folders", (FolderAsk ask) =>
        {
            lock (store.Gate)
            {
                if (Live(ask.ParentId) is not { Kind: not "file" } parent) return Refused(404, "not_found");
                if (!Named(ask.Name)) return Refused(400, "bad_name");
                if (Sibling(parent.Id, ask.Name, null) is not null) return Refused(409, "name_taken");
                var folder = new Store.Entry { ParentId = parent.Id, Kind = "folder", Name = ask.Name, MTime = DateTimeOffset.UtcNow };
                store.Changed(folder, created: true);
                return Results.Json(View(folder), statusCode: 201);
            }
        });

        api.MapPatch("/entries/{id:guid}", (Guid id, HttpRequest request, EntryChange change) =>
        {
            lock (store.Gate)
            {
                if (Live(id) is not { ParentId: not null } entry) return Refused(404, "not_found");
                if (request.Headers.IfMatch.ToString() != $"\"{entry.Revision}\"") return Refused(412, "stale");
                var name = change.Name ?? entry.Name;
                if (!Named(name)) return Refused(400, "bad_name");
                if (Live(change.ParentId ?? entry.ParentId) is not { Kind: not "file" } parent) return Refused(404, "not_found");
                for (Store.Entry? up = parent; up is not null; up = up.ParentId is { } p ? store.Entries[p] : null)
                    if (up == entry) return Refused(409, "inside_itself");
                if (Sibling(parent.Id, name, entry.Id) is not null) return Refused(409, "name_taken");
                (entry.ParentId, entry.Name) = (parent.Id, name);
                store.Changed(entry);
                return Results.Json(View(entry));
            }
        });

        api.MapDelete("/entries/{id:guid}", (Guid id) =>
        {
            lock (store.Gate)
            {
                if (Live(id) is not { ParentId: not null } entry) return Refused(404, "not_found");
                entry.TrashedAt = DateTimeOffset.UtcNow;
                store.Changed(entry);
                return Results.NoContent();
            }
        });

        api.MapPost("/entries/{id:guid}/links", (Guid id, HttpRequest request) =>
        {
            lock (store.Gate)
            {
                if (Live(id) is not { Kind: "file" }) return Refused(404, "not_found");
                var token = Store.Secret();
                var until = DateTimeOffset.UtcNow.AddDays(7);
                store.Links[token] = (id, until);
                return Results.Json(new { url = $"{request.Scheme}://{request.Host}/s/{token}", expires_at = until }, statusCode: 201);
            }
        });

        api.MapGet("/links", (HttpRequest request) =>
        {
            lock (store.Gate)
                return Results.Json(store.Links.Where(l => l.Value.Until > DateTimeOffset.UtcNow && Live(l.Value.Entry) is not null)
                    .Select(l => new { id = l.Key, name = Live(l.Value.Entry)!.Name, url = $"{request.Scheme}://{request.Host}/s/{l.Key}", expires_at = l.Value.Until }));
        });

        api.MapDelete("/links/{token}", (string token) =>
        {
            lock (store.Gate) return store.Links.Remove(token) ? Results.NoContent() : Refused(404, "not_found");
        });

        app.MapGet("/s/{token}", (string token) =>
        {
            lock (store.Gate)
                return store.Links.TryGetValue(token, out var link) && link.Until > DateTimeOffset.UtcNow
                    && Live(link.Entry) is { Kind: "file" } file
                    ? Content(file.Versions.First(v => v.Id == file.CurrentVersionId))
                    : Refused(404, "not_found");
        });

        api.MapPost("/uploads", (UploadAsk ask) =>
        {
            lock (store.Gate)
            {
                if (Live(ask.ParentId) is not { Kind: not "file" } parent) return Refused(404, "not_found");
                if (!Named(ask.Name) || ask.Size < 0) return Refused(400, "bad_request");
                if (Refusal(parent.Id, ask.Name, ask.BaseVersionId, ask.Size) is { } refused) return refused;
                var upload = new Store.Upload
                {
                    ParentId = parent.Id, Name = ask.Name, Size = ask.Size, MTime = ask.Mtime, BaseVersionId = ask.BaseVersionId,
                    BlockSize = store.BlockSize, Chunks = new string?[(ask.Size + store.BlockSize - 1) / store.BlockSize],
                    ExpiresAt = DateTimeOffset.UtcNow.AddDays(1),
                };
                store.Uploads[upload.Id] = upload;
                return Results.Json(Session(upload), statusCode: 201);
            }
        });

        api.MapGet("/uploads/{id:guid}", (Guid id) =>
        {
            lock (store.Gate)
                return store.Uploads.TryGetValue(id, out var upload) ? Results.Json(Session(upload)) : Refused(404, "not_found");
        });

        api.MapPut("/uploads/{id:guid}/chunks/{index:int}", async (Guid id, int index, HttpRequest request) =>
        {
            using var body = new MemoryStream();
            await request.Body.CopyToAsync(body);
            var bytes = body.ToArray();
            var sha = Convert.ToHexStringLower(SHA256.HashData(bytes));
            lock (store.Gate)
            {
                if (!store.Uploads.TryGetValue(id, out var upload)) return Refused(404, "not_found");
                if (Closed(upload)) return Refused(410, "upload_closed");
                if (index < 0 || index >= upload.Chunks.Length
                    || bytes.Length != Math.Min(upload.BlockSize, upload.Size - (long)index * upload.BlockSize))
                    return Refused(400, "bad_chunk");
                if (!string.Equals(request.Headers["X-Chunk-Sha256"], sha, StringComparison.OrdinalIgnoreCase))
                    return Refused(400, "digest_mismatch");
                var duplicate = store.Blocks.ContainsKey(sha);
                store.Blocks[sha] = bytes;
                upload.Chunks[index] = sha;
                return Results.Json(new { index, sha256 = sha, duplicate });
            }
        });

        api.MapPost("/uploads/{id:guid}/finish", (Guid id) =>
        {
            lock (store.Gate)
            {
                if (!store.Uploads.TryGetValue(id, out var upload)) return Refused(404, "not_found");
                if (upload.State == "finished")
                {
                    var done = store.Entries[upload.EntryId!.Value];
                    return Results.Json(new { entry = View(done), version = View(done, done.Versions.First(v => v.Id == upload.VersionId)) });
                }
                if (Closed(upload)) return Refused(410, "upload_closed");
                if (upload.Chunks.Any(c => c is null)) return Refused(409, "incomplete");
                if (Live(upload.ParentId) is not { Kind: not "file" } parent) return Refused(404, "not_found");
                if (Refusal(parent.Id, upload.Name, upload.BaseVersionId, upload.Size) is { } refused) return refused;
                using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
                foreach (var chunk in upload.Chunks) hash.AppendData(store.Blocks[chunk!]);
                var existing = Sibling(parent.Id, upload.Name, null);
                var entry = existing ?? new Store.Entry { ParentId = parent.Id, Kind = "file", Name = upload.Name };
                var version = new Store.Version(Guid.NewGuid(), entry.Versions.Count + 1, upload.Size, upload.MTime,
                    Convert.ToHexStringLower(hash.GetHashAndReset()), upload.Chunks!);
                entry.Versions.Add(version);
                (entry.Size, entry.MTime, entry.CurrentVersionId) = (version.Size, version.MTime, version.Id);
                store.Changed(entry, created: existing is null);
                (upload.State, upload.EntryId, upload.VersionId) = ("finished", entry.Id, version.Id);
                return Results.Json(new { entry = View(entry), version = View(entry, version) });
            }
        });

        api.MapGet("/entries/{id:guid}/content", (Guid id, Guid? version) =>
        {
            lock (store.Gate)
            {
                if (Live(id) is not { Kind: "file" } file) return Refused(404, "not_found");
                return file.Versions.FirstOrDefault(v => v.Id == (version ?? file.CurrentVersionId)) is { } found
                    ? Content(found)
                    : Refused(404, "not_found");
            }
        });

        app.MapGet("/api/public/v1/status", (HttpRequest request) =>
        {
            var file = app.Configuration["BannerFile"];
            var body = JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, object?>
            {
                ["banner"] = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) : null,
                ["page_url"] = $"{request.Scheme}://{request.Host}/status",
            });
            var tag = $"\"{Convert.ToHexStringLower(SHA256.HashData(body))[..16]}\"";
            return request.Headers.IfNoneMatch.ToString() == tag
                ? Results.StatusCode(304)
                : Results.Bytes(body, "application/json", entityTag: new EntityTagHeaderValue(tag));
        });

        Store.Entry? Live(Guid? id)
        {
            if (id is not { } key || !store.Entries.TryGetValue(key, out var entry)) return null;
            for (var up = entry; ; up = store.Entries[up.ParentId.Value])
            {
                if (up.TrashedAt is not null) return null;
                if (up.ParentId is null) return entry;
            }
        }

        Store.Entry? Sibling(Guid parent, string name, Guid? except) => store.Entries.Values.FirstOrDefault(e =>
            e.ParentId == parent && e.Id != except && e.TrashedAt is null && string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));

        // A file is replaced only from the version the uploader started from, and only within the quota.
        IResult? Refusal(Guid parent, string name, Guid? baseVersion, long size) => Sibling(parent, name, null) switch
        {
            { Kind: not "file" } => Refused(409, "name_taken"),
            { } file when file.CurrentVersionId != baseVersion => Refused(412, "stale"),
            _ when store.Used + size > store.Quota => Refused(403, "quota_exceeded"),
            _ => null,
        };

        bool Closed(Store.Upload upload) => upload.State != "open" || upload.ExpiresAt < DateTimeOffset.UtcNow;

        IResult Content(Store.Version version) => Results.Bytes(version.Blocks.SelectMany(b => store.Blocks[b]).ToArray(),
            "application/octet-stream", entityTag: new EntityTagHeaderValue($"\"{version.Id}\""), enableRangeProcessing: true);

        object Session(Store.Upload upload)
        {
            var received = new List<int[]>();
            for (var i = 0; i < upload.Chunks.Length; i++)
                if (upload.Chunks[i] is not null)
                {
                    if (received.Count > 0 && received[^1][1] == i - 1) received[^1][1] = i;
                    else received.Add([i, i]);
                }
            return new
            {
                id = upload.Id, parent_id = upload.ParentId, name = upload.Name, size = upload.Size, mtime = upload.MTime,
                block_size = upload.BlockSize, chunk_count = upload.Chunks.Length,
                state = upload.State == "open" && Closed(upload) ? "expired" : upload.State,
                expires_at = upload.ExpiresAt, received, entry_id = upload.EntryId, version_id = upload.VersionId,
            };
        }
    }

    private static bool Named(string name) => name.Length is > 0 and <= 255 && !name.Contains('/') && name is not ("." or "..");

    private static IResult Refused(int status, string code) => Results.Json(new { error = code }, statusCode: status);

    private static object View(Store.Entry e) => e.View();

    private static object View(Store.Entry e, Store.Version v) => new
    {
        id = v.Id, seq = v.Seq, size = v.Size, mtime = v.MTime, content_hash = v.ContentHash, current = e.CurrentVersionId == v.Id,
    };
}
