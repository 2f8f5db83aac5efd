using BrareRio.Core.Api;
using BrareRio.Core.Auth;
using BrareRio.Core.Engine;
using BrareRio.Core.Index;

namespace BrareRio.Linux.Engine;

/// <summary>Where the account session comes from. Abstracted for tests.</summary>
public interface ISessionSource
{
    /// <summary>The signed-in session, creating it (browser sign-in) if needed.</summary>
    public Task<Session> OpenAsync(CancellationToken cancellationToken);

    /// <summary>Drop the token set for this device so a later sign-in starts fresh.</summary>
    public Task ForgetAsync(CancellationToken cancellationToken);

    /// <summary>
    ///     The signed-in account's plan and storage meter, for the daemon's
    ///     preflight and status. By default there is none.
    /// </summary>
    public Task<ProfileInfo?> ProfileAsync(Session session, CancellationToken cancellationToken)
    {
        // Default interface implementation: a source that does not override this reports no
        // profile.
        return Task.FromResult<ProfileInfo?>(null);
    }
}

/// <summary>
///     What the session reports between its own calls, toward the tray's state.
///     Both callbacks arrive on the session's threads and are expected to
///     hop to the tray thread themselves.
/// </summary>
public sealed record SessionWatch(EventHandler Ended, Action<bool> BrowserWaiting);

/// <summary>
///     The signed-in account's session: a token set, an API bound to it, and the
///     HTTP client doing both.
/// </summary>
public sealed record Session(AccountInfo Account, TokenSource Tokens, BrareRioClient Client,
    HttpClient Http) : IDisposable
{
    public const string ClientId = "brarerio-sync";

    /// <summary>
    ///     What previous releases kept in the Secret Service, for a store's
    ///     retirement sweep only.
    /// </summary>
    public static IReadOnlyList<string> LegacyCredentialTargets => Installation.Current.LegacyCredentialTargets;

    /// <summary>
    ///     The stored session for this device, or a browser sign-in under its
    ///     name. <paramref name="prompt" /> rides into a browser sign-in only.
    ///     <paramref name="watch" /> reports the session's own endings and browser
    ///     waits as they happen.
    /// </summary>
    public static async Task<Session> OpenAsync(OidcClient oidc, OidcEndpoints endpoints,
        Uri drive, string deviceName, ITokenStore store, SessionWatch? watch = null,
        string? prompt = null, CancellationToken cancellationToken = default)
    {
        // Ended is attached before any sign-in or token adoption, so an ending during either of
        // them still reaches the watcher.
        var tokens = new TokenSource(oidc, store);
        if (watch is not null) tokens.Ended += watch.Ended;
        // The browser sign-in runs only when the store holds no token set. A stored set is used as
        // it is.
        if (await store.ReadAsync(cancellationToken).ConfigureAwait(false) is null)
        {
            Console.WriteLine($"Connexion dans le navigateur (appareil « {deviceName} »)…");
            // Always paired with the false in finally, even when sign-in fails or is cancelled.
            watch?.BrowserWaiting(true);
            try
            {
                // offline_access is the OpenID Connect scope that asks for a refresh token.
                var obtained = await new LoopbackSignIn(oidc, endpoints, ClientId) { Prompt = prompt }
                    .SignInAsync(["openid", "email", "profile", "offline_access"], deviceName, cancellationToken)
                    .ConfigureAwait(false);
                await tokens.AdoptAsync(obtained, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                watch?.BrowserWaiting(false);
            }
        }

        var http = DriveHttp(drive);
        var client = new BrareRioClient(http, tokens);
        return new Session(await client.GetAccountAsync(cancellationToken).ConfigureAwait(false), tokens,
            client, http);
    }

    /// <summary>
    ///     The drive's HTTP client. It has no overall timeout: the response
    ///     ceilings are per-call, not one clock over the whole session, so a long
    ///     listing or upload is not cut off midway.
    /// </summary>
    internal static HttpClient DriveHttp(Uri drive)
    {
        return ClientHttp.Create(drive, timeout: System.Threading.Timeout.InfiniteTimeSpan);
    }

    /// <summary>
    ///     Pull the whole drive's metadata into the local index from the
    ///     stored cursor, storing the resume cursor. Metadata only: the index
    ///     records size + revision + mtime. Returns the upsert count.
    /// </summary>
    public async Task<int> FillAsync(LocalIndex index, ChangeApplier applier, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(index);
        ArgumentNullException.ThrowIfNull(applier);
        // The drive root backs the same-root proof of renames: a node reparented
        // INTO the root arrives with a parent the local store does not know yet, and
        // must land under the known root rather than read as an outside move.
        var drive = await Client.GetRootAsync(cancellationToken).ConfigureAwait(false);
        // The root is stored before any change page is applied, so entries reparented into it
        // resolve against a known parent.
        index.Put(new IndexedEntry
        {
            EntryId = drive.Id,
            ParentId = null,
            Name = string.Empty,
            Kind = EntryKind.Folder,
            Revision = drive.Revision,
            RemoteMTime = drive.MTime,
            // The root is synchronized by definition: it is this machine's folder,
            // so it is stored with its synced revision and path already set.
            SyncedRevision = drive.Revision,
            SyncedPath = string.Empty,
        });
        var upserted = 0;
        // Pages of up to 500 changes, starting from the index's stored cursor.
        await foreach (var page in Client.ReadChangesAsync(index.Cursor, 500, cancellationToken)
                           .ConfigureAwait(false))
        {
            // Runs before every page, so a refused cursor is checked again while the listing goes
            // on.
            await HearRestoreAsync(applier, cancellationToken).ConfigureAwait(false);
            upserted += applier.Apply(page).Upserted;
        }
        // Paths are rebuilt once, after every page has been applied, rather than page by page.
        index.RepairAllPaths();
        return upserted;
    }

    /// <summary>
    ///     When the applier holds a refused cursor, read one change at that cursor
    ///     so the server sees it again, then let the applier check whether it is
    ///     still refused.
    /// </summary>
    internal async Task HearRestoreAsync(ChangeApplier applier,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(applier);
        var cursor = applier.RefusedCursor;
        if (cursor is null) return;
        try
        {
            await Client.GetChangesAsync(cursor, 1, cancellationToken).ConfigureAwait(false);
        }
        catch (ResyncRequiredException)
        {
            // Expected while the cursor is still refused; the applier decides below.
        }
        // Reached on success and on ResyncRequiredException alike. Any other exception skips this
        // and propagates.
        applier.StillRefused();
    }

    public void Dispose()
    {
        Tokens.Dispose();
        Http.Dispose();
    }
}

/// <summary>Who signed this device out last, kept in a small file across restarts.</summary>
public sealed class SessionMemory(string path)
{
    public const string FileName = "signed-out";

    public string Path { get; } = path;

    /// <summary>The remembered sign-out, or null when none is stored or it cannot be read.</summary>
    public SignedOutBy? Read()
    {
        try
        {
            // Trim tolerates a trailing newline. Any other content reads as nothing remembered.
            return File.ReadAllText(Path).Trim() switch
            {
                "user" => SignedOutBy.User,
                "server" => SignedOutBy.Server,
                _ => null,
            };
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            // A missing file is a FileNotFoundException, an IOException, so it reads as null too.
            return null;
        }
    }

    public void Remember(SignedOutBy by)
    {
        try
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path)!);
            File.WriteAllText(Path, by == SignedOutBy.User ? "user" : "server");
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            Journal.Note("connexion", error.GetType().Name);
        }
    }

    public void Forget()
    {
        try
        {
            // Deleting a missing file does not throw. Only a missing directory does, and that is
            // handled below.
            File.Delete(Path);
        }
        catch (DirectoryNotFoundException)
        {
            // nothing was remembered
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            Journal.Note("connexion", error.GetType().Name);
        }
    }
}
