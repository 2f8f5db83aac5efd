/*
 * Runs the drive client library against a local drive server on a free loopback port, signed in
 * once through a browser sign-in and shared by the tests in DriveTests as a class fixture. The
 * fixture starts the app, puts a "browser" folder from the test output at the front of PATH,
 * discovers the OIDC endpoints under "id", and adopts the sign-in's tokens into a TokenSource
 * backed by an in-memory store. The tests cover token refresh and sign-out, folder changes seen
 * through the change feed, and resumable chunked upload. They also cover ranged download, share
 * links and quota refusal. EndpointsTests separately checks the shipped endpoints files for both
 * channels.
 */
using System.Net;
using System.Security.Cryptography;
using BrareRio.Core.Api;
using BrareRio.Core.Auth;
using BrareRio.Core.Transfer;
using Microsoft.AspNetCore.Builder;

namespace BrareRio.Tests.Core;

/// <summary>The stand-in drive on a free 127.0.0.1 port, signed in once through the browser stand-in.</summary>
public sealed class SignedInDrive : IAsyncLifetime
{
    /// <summary>
    /// 64 &lt;&lt; 10 is 65536 bytes. It is passed to the server as --BlockSize, so test data sized
    /// in multiples of it lines up with the server's blocks.
    /// </summary>
    public const int Block = 64 << 10;
    /// <summary>
    /// Port 0 lets the server bind any free port, and StandIn.Address reads the bound address back.
    /// QuotaBytes 4194304 is 4 MiB: the folder test reads it back from the account, and the upload
    /// test declares 5 MiB to exceed it.
    /// </summary>
    public WebApplication App { get; } =
        StandIn.Build(["--urls", "http://127.0.0.1:0", $"--BlockSize={Block}", "--QuotaBytes=4194304"]);
    /// <summary>
    /// This and the other properties below are set only in InitializeAsync and are null until then.
    /// </summary>
    public HttpClient Http { get; private set; } = null!;
    public OidcClient Oidc { get; private set; } = null!;
    public OidcEndpoints Endpoints { get; private set; } = null!;
    public BrareRioClient Client { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        await App.StartAsync();
        // The browser folder goes in front of the existing PATH, joined with ':', so a program
        // there is found before any system one during the sign-in.
        Environment.SetEnvironmentVariable("PATH",
            Path.Combine(AppContext.BaseDirectory, "browser") + ":" + Environment.GetEnvironmentVariable("PATH"));
        Http = new HttpClient { BaseAddress = StandIn.Address(App) };
        // Discovery is rooted at "id" relative to the same base address, so the issuer and the
        // drive are served by one app.
        Endpoints = await OidcClient.DiscoverAsync(Http, new Uri(Http.BaseAddress, "id"), default);
        Oidc = new OidcClient(Http, Endpoints, "brarerio-sync");
        var tokens = new TokenSource(Oidc, new Kept());
        // Adopting the sign-in's TokenSet writes its refresh token into the Kept store; the first
        // test reads it back from there.
        await tokens.AdoptAsync(await SignInAsync(), default);
        Client = new BrareRioClient(Http, tokens);
    }

    /// <summary>
    /// Each call runs a full sign-in for the "brarerio-sync" client with offline_access among the
    /// scopes, which asks OIDC for a refresh token. The device name is fixed and there is a
    /// 30-second limit. The first test passes prompt "login" so the issuer asks for a fresh login.
    /// </summary>
    public Task<TokenSet> SignInAsync(string? prompt = null) => new LoopbackSignIn(Oidc, Endpoints, "brarerio-sync") { Prompt = prompt }
        .SignInAsync(["openid", "email", "profile", "offline_access"], "test-device", new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);

    public async Task DisposeAsync() => await App.DisposeAsync();
}

/// <summary>
/// An in-memory ITokenStore holding one refresh token in a public field. Tests seed Token directly
/// or read it to see what TokenSource stored. ClearAsync sets it to null, which the sign-out case
/// checks.
/// </summary>
internal sealed class Kept : ITokenStore
{
    public string? Token;
    public ValueTask<string?> ReadAsync(CancellationToken cancellationToken = default) => ValueTask.FromResult(Token);
    public ValueTask WriteAsync(string refreshToken, CancellationToken cancellationToken = default) { Token = refreshToken; return default; }
    public ValueTask ClearAsync(CancellationToken cancellationToken = default) { Token = null; return default; }
}

/// <summary>A file's bytes; reads past <paramref name="cut"/> fail as a cut-off would, and the bytes read are counted.</summary>
internal sealed class Watched(byte[] data, long cut = long.MaxValue) : MemoryStream(data)
{
    /// <summary>
    /// Counts bytes asked for from the current position, capped at what remains. For example, a
    /// 65536-byte buffer 1000 bytes before the end adds 1000. Only this ReadAsync overload counts
    /// and cuts off.
    /// </summary>
    public long Bytes;

    public override ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
    {
        // The check is on the starting position only, so a read that starts before cut succeeds
        // even if it runs past it. With cut = 2 * Block, reads at 0 and 65536 succeed and the read
        // at 131072 throws.
        if (Position >= cut) throw new IOException("cut off");
        Bytes += Math.Min(buffer.Length, Length - Position);
        return base.ReadAsync(buffer, cancellationToken);
    }
}

/// <summary>
/// One SignedInDrive is shared by the class, so the tests share one server, account and quota, and
/// entries made by one test stay on the drive for the others.
/// </summary>
public class DriveTests(SignedInDrive drive) : IClassFixture<SignedInDrive>
{
    private readonly BrareRioClient _client = drive.Client;

    [Fact]
    public async Task A_browser_sign_in_refreshes_from_the_store_reads_the_profile_and_ends_when_the_issuer_refuses()
    {
        // A separate store and a sign-in with prompt "login" give this test its own refresh token,
        // apart from the fixture's.
        var store = new Kept();
        await new TokenSource(drive.Oidc, store).AdoptAsync(await drive.SignInAsync("login"), default);
        var first = store.Token!;

        // A new TokenSource over the same store holds no access token, so GetAccessTokenAsync has
        // to redeem the stored refresh token.
        var next = new TokenSource(drive.Oidc, store);
        Assert.NotNull(await next.GetAccessTokenAsync(default));
        // The stored token changed, so the refresh got a new refresh token from the issuer and the
        // source wrote it back to the store.
        Assert.NotEqual(first, store.Token);
        Assert.Equal("ada@example.test", (await new MiritiaIdClient(drive.Http, next).GetProfileAsync(new Uri(drive.Http.BaseAddress!, "id"), default))?.Email);

        // Seeding a store with the first token, which has already been redeemed, makes the issuer
        // refuse it. The source then raises Ended, throws SignedOutException and clears the store.
        var stale = new Kept { Token = first };
        var ended = false;
        var refused = new TokenSource(drive.Oidc, stale);
        refused.Ended += (_, _) => ended = true;
        await Assert.ThrowsAsync<SignedOutException>(() => refused.GetAccessTokenAsync(default));
        Assert.True(ended);
        Assert.Null(stale.Token);
    }

    [Fact]
    public async Task An_access_token_the_drive_refuses_is_refreshed_and_the_call_sent_again()
    {
        // A fresh sign-in, so the refresh token used below has not been redeemed by any other
        // test.
        var signedIn = await drive.SignInAsync();
        var tokens = new TokenSource(drive.Oidc, new Kept());
        // The with-expression replaces only the access token with one the server will not accept
        // and keeps the refresh token. GetRootAsync succeeding shows the client refreshed after
        // the refusal and sent the request again.
        await tokens.AdoptAsync(signedIn with { AccessToken = "refused" }, default);

        Assert.NotNull(await new BrareRioClient(drive.Http, tokens).GetRootAsync(default));
    }

    [Fact]
    public async Task Folders_are_made_renamed_at_their_revision_fed_and_trashed()
    {
        var account = await _client.GetAccountAsync(default);
        Assert.Equal(4194304, account.Tenant.QuotaBytes);
        Assert.Equal("Standard", account.Tenant.Plan?.NameIn("en"));
        var root = await _client.GetRootAsync(default);
        string? cursor = null;
        // Reads the feed to its end in pages of two, keeping the last page's cursor. The later
        // GetChangesAsync then sees only changes made after this point.
        await foreach (var page in _client.ReadChangesAsync(null, 2, default)) cursor = page.Cursor;

        var folder = await _client.CreateFolderAsync(root.Id, "Photos", default);
        // The same name differing only in case under the same parent gets 409 Conflict.
        Assert.Equal(HttpStatusCode.Conflict, (await Assert.ThrowsAsync<HttpRequestException>(
            () => _client.CreateFolderAsync(root.Id, "photos", default))).StatusCode);
        // The rename is made at the folder's current revision. Repeating it with that now outdated
        // revision gets 412 Precondition Failed.
        var renamed = await _client.UpdateEntryAsync(folder.Id, folder.Revision, "Pictures", null, default);
        Assert.Equal(HttpStatusCode.PreconditionFailed, (await Assert.ThrowsAsync<HttpRequestException>(
            () => _client.UpdateEntryAsync(folder.Id, folder.Revision, "Old", null, default))).StatusCode);
        await _client.TrashEntryAsync(folder.Id, default);

        // From the saved cursor the folder has three changes in order: creation and rename, both
        // Upserted, then the trash.
        var changes = await _client.GetChangesAsync(cursor, 500, default);
        Assert.Equal([ChangeKind.Upserted, ChangeKind.Upserted, ChangeKind.Trashed],
            changes.Changes.Where(c => c.EntryId == folder.Id).Select(c => c.Kind));
        Assert.Equal("Pictures", renamed.Name);
        // Trashing an entry that is already trashed gets 404.
        Assert.Equal(HttpStatusCode.NotFound, (await Assert.ThrowsAsync<HttpRequestException>(
            () => _client.TrashEntryAsync(folder.Id, default))).StatusCode);
        // A cursor the server cannot read surfaces as ResyncRequiredException rather than as an
        // HTTP error.
        await Assert.ThrowsAsync<ResyncRequiredException>(() => _client.GetChangesAsync("garbled", 1, default));
    }

    [Fact]
    public async Task Files_go_up_in_chunks_resume_download_by_range_and_refuse_what_does_not_fit()
    {
        var root = await _client.GetRootAsync(default);
        // 3 * 65536 + 1000 = 197608 bytes: three full blocks and a partial fourth.
        var data = RandomNumberGenerator.GetBytes(3 * SignedInDrive.Block + 1000);
        var board = new TransferBoard();
        var uploader = new Uploader(_client);
        Guid? session = null;
        var mtime = DateTimeOffset.UtcNow;
        // The first attempt reads through a Watched that fails at 2 * Block. The callback keeps
        // the session id the uploader hands out, and the IOException reaches the test.
        await Assert.ThrowsAsync<IOException>(() => uploader.SendFileAsync(new Watched(data, 2 * SignedInDrive.Block), root.Id,
            "a.bin", data.Length, mtime, null, null, id => { session = id; return Task.CompletedTask; }, null, default));

        var again = new Watched(data);
        IReadOnlyList<TransferItem> shown = [];
        UploadOutcome outcome;
        // The retry passes the saved session, and its new-session callback throws, so starting a
        // fresh session would fail the test. Each progress report goes to the board ticket and
        // then snapshots the board.
        using (var ticket = board.Start(TransferDirection.Upload, "a.bin", "a.bin", data.Length))
            outcome = await uploader.SendFileAsync(again, root.Id, "a.bin", data.Length, mtime, null, session,
                _ => throw new InvalidOperationException("a new session"), new Progress(ticket, () => shown = board.Snapshot()), default);
        // 197608 - 131072 = 66536 bytes read, so the resumed upload started reading at offset
        // 131072 and kept the two blocks already sent.
        Assert.Equal(data.Length - 2 * SignedInDrive.Block, again.Bytes);
        // The outcome's ContentHash is the lowercase hex SHA-256 of the whole file.
        Assert.Equal(Convert.ToHexStringLower(SHA256.HashData(data)), outcome.ContentHash);
        Assert.Equal("a.bin", Assert.Single(shown).Name);
        // Disposing the ticket took the transfer off the board, so only the snapshot taken during
        // the upload shows it.
        Assert.Empty(board.Snapshot());

        var newer = RandomNumberGenerator.GetBytes(1000);
        // A 1000-byte replacement is uploaded, naming the first upload's version id.
        await uploader.SendFileAsync(new MemoryStream(newer), root.Id, "a.bin", newer.Length, DateTimeOffset.UtcNow, outcome.VersionId,
            null, _ => Task.CompletedTask, null, default);
        var piece = new List<byte>();
        // The range 70000..75000 is asked for at the first version's id, so it returns bytes of
        // the original data even though a newer version exists.
        await new Downloader(_client).StreamRangeAsync(outcome.EntryId, 70000, 5000,
            (bytes, _) => { piece.AddRange(bytes.ToArray()); return ValueTask.FromResult(true); },
            outcome.VersionId, null, TimeSpan.FromSeconds(10), default);
        Assert.Equal(data[70000..75000], piece);
        // A download with no version id returns the newest content.
        using (var whole = await _client.DownloadAsync(outcome.EntryId, null, 0, null, default))
            Assert.Equal(newer, await new StreamContent(whole.Content).ReadAsByteArrayAsync());
        var link = await _client.CreateShareLinkAsync(outcome.EntryId, default);
        // The share link works from a new HttpClient that has no token.
        Assert.Equal(newer, await new HttpClient().GetByteArrayAsync(link.Url));

        // The declared length is 1010 but the stream holds 1000 bytes, which surfaces as
        // ContentChangedException.
        await Assert.ThrowsAsync<ContentChangedException>(() => uploader.SendFileAsync(new MemoryStream(newer), root.Id, "b.bin",
            newer.Length + 10, DateTimeOffset.UtcNow, null, null, _ => Task.CompletedTask, null, default));
        // 5 << 20 is 5 MiB, more than the 4 MiB quota, so the upload is refused with account state
        // "quota_exceeded".
        var full = await Assert.ThrowsAsync<AccountStateException>(() => uploader.SendFileAsync(new MemoryStream(newer), root.Id,
            "c.bin", 5 << 20, DateTimeOffset.UtcNow, null, null, _ => Task.CompletedTask, null, default));
        Assert.Equal("quota_exceeded", full.State);
    }

    /// <summary>Passes progress on to the ticket, then looks at the board.</summary>
    private sealed class Progress(IProgress<long> ticket, Action look) : IProgress<long>
    {
        /// <summary>
        /// The ticket is updated before look runs, so each board snapshot already holds the latest
        /// value.
        /// </summary>
        public void Report(long value) { ticket.Report(value); look(); }
    }
}

public class EndpointsTests
{
    [Fact]
    public void Each_channel_reads_its_shipped_endpoints_file_with_the_drive_as_a_base_address()
    {
        // Loads the release channel (false) and the development channel (true) from the test
        // output folder.
        foreach (var development in new[] { false, true })
        {
            var endpoints = BrareRio.Linux.Engine.ClientEndpoints.Load(AppContext.BaseDirectory, development);
            Assert.True(endpoints.Issuer.IsAbsoluteUri);
            // The drive address's path must end in "/" so relative API paths resolve beneath it
            // instead of replacing its last segment.
            Assert.EndsWith("/", endpoints.Drive.AbsolutePath);
        }
    }
}
