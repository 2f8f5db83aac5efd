using System.Buffers;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using BrareRio.Core.Index;
using BrareRio.Core.Transfer;
using BrareRio.Linux.Engine.Backups;

namespace BrareRio.Linux.Engine;

/// <summary>
/// The pairing in front of the bridge, so that it does not have to know the pieces are ours.
/// </summary>
public sealed class WebBridge
{
    /// <summary>The most activity lines one request may ask for.</summary>
    public const int MaxActivity = 200;

    /// <summary>A bare request asks for the ordinary page's worth.</summary>
    public const int DefaultActivity = 50;

    /// <summary>The pages this copy's window may open on its own. Everything else happens by asking.</summary>
    public static readonly IReadOnlySet<string> Views = new HashSet<string>(StringComparer.Ordinal)
    {
        "activity", "backup", "links", "settings", "account", "about", "help",
    };

    /// <summary>What the shell asks once and what the page asks once, at the point of need.</summary>
    private static readonly HashSet<string> OnceKinds = new(StringComparer.Ordinal)
    {
        "setup",
        "setup-sign-in",
        "setup-cancel-sign-in",
        "setup-switch-account",
        "setup-pick-location",
        "setup-default-location",
        "setup-location",
        "setup-estimate",
        "setup-reminded",
        "setup-done",
        "update-check",
        "update-install",
        "backup-pick",
        "backup-add-picked",
        "setup-folders",
    };

    private SyncService _service;
    private readonly Func<Task<string?>>? _pickFolder; // opens the native folder chooser; null when there is no window
    private readonly IDesktop _desktop;
    private readonly IStartupSwitch _startup;

    // One switch, and only one. Off goes to the registry; on edits the user's file, which anything
    // instance may be doing at the same moment and the file is shared property. Two in flight at once
    // would reorder what has already been applied, and the command spoken last is not ours
    private readonly Lock _settingsGate = new();
    /// <summary>
    /// This is the tail of the settings queue. It starts completed, so the first change in a
    /// session never waits.
    /// </summary>
    private Task _settingsTurn = Task.CompletedTask;

    /// <summary>
    /// The marker a page's delivery puts in front of its answer, one per view. It does not ride the
    /// JSON: the frame is opaque downstream, so the only thing placed under the bridge's control
    /// is the string that comes back out of it.
    /// </summary>
    private const string WorkPrefix = "op:";

    /// <summary>The folder the backup chooser last returned, waiting for the page to confirm it.</summary>
    private string? _picked;

    public WebBridge(SyncService service, IDesktop? desktop = null,
        Func<Task<string?>>? pickFolder = null, IStartupSwitch? startup = null)
    {
        _service = service;
        _pickFolder = pickFolder;
        _desktop = desktop ?? new WindowsDesktop();
        // FileMode.Create truncates a file that already exists at the chosen path. FileShare.None
        // keeps other writers out until the archive is closed.
        CreateExport = path => new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
        _startup = startup ?? StartupRegistration.Switch;
        // The shared instance is only the default. The property's init accessor lets the shell set
        // a different one.
        Updates = PackageUpdates.Instance;
    }

    /// <summary>
    /// The native Save panel's seam, so that it does not have to be WinForms.
    /// </summary>
    public Func<string, Task<string?>>? PickSaveFile { get; init; }

    /// <summary>
    /// The running runtime's full version, for the one report that has anything to say about the
    /// engine the page is made of. The bridge does not own it; the shell does.
    /// </summary>
    public Func<string?>? WebViewVersion { get; init; }

    /// <summary>
    /// The one number the shell knows and the service does not
    /// (<c>Environment.OSVersion</c>); the engine reports its own host and the two are merged in
    /// the archive, under their own keys.
    /// </summary>
    public Func<IReadOnlyDictionary<string, string>>? HostFacts { get; init; }

    /// <summary>
    /// The statuspage watcher, so that an export can say what that service is saying at the moment it
    /// is written. Null is not missing data: there is no watcher when there is no endpoint, and then
    /// there is genuinely nothing to report.
    /// </summary>
    public ServiceStatusWatcher? StatusWatcher { get; init; }

    /// <summary>
    /// Called with the path the user chose; returns the stream to write into. A seam and not a
    /// <see cref="FileStream"/>, so that the tool of a later experiment can open the same archive with
    /// its name hidden, rather than giving it a second way to write the one an export means. The
    /// default is the same code at first use, not a copy of it.
    /// </summary>
    internal Func<string, Stream> CreateExport { get; init; }

    /// <summary>
    /// Whether <paramref name="source"/> came out of the page we loaded: its own adress, not a site
    /// the page framed. <paramref name="origin"/> is the origin the page loaded under, passed in so
    /// that the claim comes down to a string compare; the shell's job is to supply it.
    /// </summary>
    public static bool ComesFromOurPage(string? source, string origin)
    {
        // An empty origin is a wiring error in the caller, so it throws rather than quietly
        // returning false.
        ArgumentException.ThrowIfNullOrEmpty(origin);
        // Only scheme, host and port are compared. The path and query of the source do not matter,
        // and an explicit default port such as :443 matches an origin that omits it.
        return !string.IsNullOrEmpty(source)
            && Uri.TryCreate(source, UriKind.Absolute, out var parsed)
            && Uri.TryCreate(origin, UriKind.Absolute, out var mine)
            && SameOrigin(parsed, mine);
    }

    /// <summary>The sole entry from the chrome. Null where there is no answer to give.</summary>
    public async Task<string?> HandleAsync(string json)
    {
        BridgeMessage? message;
        // A frame that cannot be parsed has no id to answer to, so it gets no reply at all.
        try { message = JsonSerializer.Deserialize<BridgeMessage>(json, BridgeJson.Default.BridgeMessage); }
        catch (JsonException) { return null; }   // half a message is not a request
        // The literal JSON null deserializes to null and is treated the same way.
        if (message is null) return null;
        try
        {
            // Replies do not always echo the request kind. Pause, retry, sign-in and the other
            // actions answer "status", and the setup kinds answer "setup". Only failures repeat
            // the request's own kind.
            return message.Kind switch
            {
                "status" => Reply(message, "status", Status()),
                // Read, not written: the engine is the one that writes, and a page opened while a
                // delivery could still land would be the next thing it shows.
                "problems" => Reply(message, "problems", await Task.Run(Problems).ConfigureAwait(false)),
                "activity" => await ActivityAsync(message).ConfigureAwait(false),
                "transfers" => Reply(message, "transfers", Transfers()),
                "pause" => await PauseAsync(message).ConfigureAwait(false),
                "resume" => await ActAsync(message, _service.ResumeNow).ConfigureAwait(false),
                "confirm-deletions" => await ActAsync(message, _service.ConfirmDeletions).ConfigureAwait(false),
                "restore-deletions" => await ActAsync(message, _service.RestoreDeletions).ConfigureAwait(false),
                "retry" => await RetryAsync(message).ConfigureAwait(false),
                "open-folder" => OpenFolder(message),
                "open-log" => OpenLog(message),
                "export-diagnostics" => await ExportAsync(message).ConfigureAwait(false),
                "open-url" => OpenUrl(message),
                "open-status-page" => OpenStatusPage(message),
                "sign-in" => await SignInAsync(message).ConfigureAwait(false),
                "sign-out" => await SignOutAsync(message).ConfigureAwait(false),
                "cancel-sign-in" => await ActAsync(message, _service.CancelSignIn).ConfigureAwait(false),
                "settings" => Reply(message, "settings", await SettingsAsync().ConfigureAwait(false)),
                "set-settings" => await SetSettingsAsync(message).ConfigureAwait(false),
                "local-space" => await LocalSpaceAsync(message).ConfigureAwait(false),
                "synced-folders" => await SyncedFoldersAsync(message).ConfigureAwait(false),
                "check-folder" => await CheckFolderAsync(message).ConfigureAwait(false),
                "uncheck-folder" => await UncheckFolderAsync(message).ConfigureAwait(false),
                "avatar" => await AvatarAsync(message).ConfigureAwait(false),
                "free-space" => await FreeSpaceAsync(message).ConfigureAwait(false),
                "backups" => Reply(message, "backups", await Task.Run(() => Backups()).ConfigureAwait(false)),
                "backup-add" => await AddBackupAsync(message).ConfigureAwait(false),
                "backup-remove" => await ChangeBackupAsync(message, (backups, id) => backups.Remove(id)).ConfigureAwait(false),
                "backup-toggle" => await ToggleBackupAsync(message).ConfigureAwait(false),
                "backup-estimate" => await EstimateAsync(message).ConfigureAwait(false),
                _ when OnceKinds.Contains(message.Kind) => await OnceAsync(message).ConfigureAwait(false),
                _ => Fail(message, "unknown_kind"),
            };
        }
        catch (BackupRefusedException refused) { return Fail(message, refused.Code); }
        catch (Exception error) when (error is not OutOfMemoryException) { return Fail(message, error.GetType().Name); }
    }

    /// <summary>The page's first frame. Cheap, so that a new subscriber does not have to wait a beat.</summary>
    public string Announce() => JsonSerializer.Serialize(new BridgeMessage
    {
        Kind = "status",
        Payload = Status(),
    }, BridgeJson.Default.BridgeMessage);

    /// <summary>
    /// What the handler's transfers card listens for: its own kind, its own list, and nothing that
    /// would make the whole view recount what an upload frame already counted.
    /// </summary>
    public string AnnounceTransfers() => JsonSerializer.Serialize(new BridgeMessage
    {
        Kind = "transfers",
        Payload = Transfers(),
    }, BridgeJson.Default.BridgeMessage);

    /// <summary>
    /// The window is gone, and what it was in the middle of goes with it: a folder picked but not
    /// yet added is not added by a page that comes later.
    /// </summary>
    public void WindowClosed() => Volatile.Write(ref _picked, null);

    /// <summary>
    /// Puts the window on a page, which is the one thing the app went back to a browser for.
    /// Returns null rather than the frame for a name the chrome does not have; that also keeps the
    /// frame's own vocabulary from being something notification text can spell.
    /// </summary>
    public static string? Navigate(string view)
    {
        // The lookup is ordinal and case-sensitive, so "Settings" is not a view.
        if (!Views.Contains(view)) return null;
        var payload = JsonSerializer.SerializeToNode(new NavigatePayload { View = view }, BridgeJson.Default.NavigatePayload);
        return JsonSerializer.Serialize(new BridgeMessage { Kind = "navigate", Payload = payload }, BridgeJson.Default.BridgeMessage);
    }

    private JsonNode Status()
    {
        var status = _service.Status;
        // A failing backup database becomes zero counts rather than a failed status frame.
        var backups = BackupTally();
        return JsonSerializer.SerializeToNode(new StatusPayload
        {
            Activity = Name(status.Activity),
            Reason = status.Because is { } reason ? TransferConditions.ErrorCode(reason) : null,
            Stage = _service.Stage.ToString().ToLowerInvariant(),
            Pending = status.Tally.Pending,
            Missing = status.Tally.Missing,
            // A name the service refused is this account's failure, not the item's, so it is merged
            // in rather than kept in its own column: one engine code paints the same orange for both.
            Failed = status.Tally.Failed + _service.RefusedNameCount,
            Unsyncable = status.Tally.Unsyncable,
            Queued = status.Tally.Queued,
            UsedBytes = status.UsedBytes,
            QuotaBytes = status.QuotaBytes,
            Paused = _service.Paused,
            PausedUntil = Moment(_service.PausedUntil),
            LastSyncedAt = Moment(_service.LastSyncedAt),
            Root = _service.Root,
            Account = _service.AccountEmail,
            Name = _service.AccountName,
            Plan = _service.PlanName,
            AccountUrl = _service.AccountUrl,
            // Absolute minus the shared host: the page needs the two UI addresses, and nothing else.
            DriveUrl = _service.Drive.AbsoluteUri.TrimEnd('/'),
            Device = _service.DeviceName,
            Version = AppVersion.Current,
            Locale = _service.Locale,
            Trouble = _service.Trouble,
            OtherPublisher = _service.OtherInstalled?.Publisher,
            OtherVersion = _service.OtherInstalled?.Version,
            ActivitySeq = _service.LatestActivity,
            BackupPending = backups.Pending,
            BackupFailed = backups.Failed,
            HeldDeletions = _service.HeldDeletions,
            HeldBytes = _service.HeldBytes,
            AvatarKey = _service.AvatarKey,
            TrashRetentionSeconds = _service.TrashRetentionSeconds,
            Hold = status.AccountHold is { } hold ? TransferConditions.ErrorCode(hold) : null,
            AwaitingBrowser = _service.AwaitingBrowser,
            LongPaths = _service.LongPathCount,
            LongPathsKey = _service.LongPathsKey,
            ProblemsKey = _service.ProblemsKey,
            Refusal = _service.Refusal,
            GraceDownloadUntil = Moment(_service.GraceDownloadUntil),
            GraceDeleteAt = Moment(_service.GraceDeleteAt),
            DownloadsSuspended = _service.DownloadsSuspended,
            ServiceStatus = StatusWatcher?.Current,
        }, BridgeJson.Default.StatusPayload)!;
    }

    /// <summary>
    /// The backup windows' part of a reply, counted off their own database. Zero when there is none:
    /// a machine that is signed out has synced folders only, and that is the whole of it.
    /// </summary>
    private BackupTally BackupTally()
    {
        // With no backup service, the tally is also zeros.
        try { return _service.Backups?.Tally ?? default; }
        catch (Exception exception) when (exception is not OutOfMemoryException) { return default; }
    }

    /// <summary>
    /// The "what needs doing" list, as the page draws it. Read once at open: a delivery finishing
    /// while the page is up does not move the list under the user's finger, and the footer count says
    /// how many are left without doing so either.
    /// </summary>
    private JsonNode Problems()
    {
        // The rows are concatenated in a fixed order: index entries, stuck work, long paths, then
        // refused names. Only the first two kinds carry an id that RetryAsync can parse.
        var items = _service.Problems()
            .Select(entry => new ProblemPayload
            {
                // No identifier for a local-only check: nothing on the other end to open, and a click on
                // it must mean something other than opening the home page.
                Id = entry.EntryId == Guid.Empty ? null : entry.EntryId.ToString("d"),
                Path = Shown(entry.RemotePath ?? entry.SyncedPath ?? entry.Name),
                State = entry.SyncState.ToString().ToLowerInvariant(),
                Code = entry.ErrorCode,
            })
            // Ordinary failures first: the per-file kinds say what is going on, and the engine's job is to
            // say what is wrong. This account's problem outlasts a file list, so it goes at the foot.
            .Concat(_service.StuckWork().Select(work => new ProblemPayload
            {
                Id = WorkPrefix + work.Id.ToString(CultureInfo.InvariantCulture),
                Path = Shown(work.Path),
                State = "error",
                Code = work.Code,
            }))
            .Concat(_service.LongPaths().Select(path => new ProblemPayload
            {
                // No identifier, and "warning" not "error": a path too long is ours to make shorter and
                // can be made shorter, and there is nothing upload or deletion. Posting this path back
                // would be read as a file to fetch again.
                Path = Shown(path),
                State = "warning",
                Code = "path_too_long",
            }))
            .Concat(_service.RefusedNames().Select(name => new ProblemPayload
            {
                // No identifier either: the name has no entry at all. They are last rather than first:
                // each one is a file this account will never get back, and there can be many, which is
                // exactly when a single one at the top stops the page being where to look.
                Path = name.Path,
                State = "error",
                Code = name.Code,
            }))
            .ToList();
        return JsonSerializer.SerializeToNode(new ProblemsPayload { Items = items }, BridgeJson.Default.ProblemsPayload)!;
    }

    /// <summary>Back to the separators the page draws with, from a service that may have written either.</summary>
    private static string Shown(string path) => path.Replace('\\', '/');

    /// <summary>
    /// The most recent completed transfers, newest first. Asked by the page once, when it is drawn:
    /// none of it changes while it is on screen, and what does is the transfer card's message, which
    /// already carries the same frame the activity log count comes from.
    /// </summary>
    private async Task<string> ActivityAsync(BridgeMessage message)
    {
        // An absent limit is the page's own default; a present one that is not a whole number on the
        // line's side is a defect on ours, and it is answered as such rather than guessed from.
        var limit = DefaultActivity;
        if (Field(message, "limit") is { } asked)
        {
            if (!Whole(asked, out var wanted)) return Fail(message, "invalid_limit");
            // Whole has already bounded the value, so the clamp here runs on a long and the cast
            // to int cannot overflow. For example, 0 becomes 1, -3 becomes 1, and 500 becomes 200.
            limit = (int)Math.Clamp(wanted, 1, MaxActivity);
        }
        // The limit reaching the service is always between 1 and MaxActivity.
        var lines = await Task.Run(() => _service.Activity(limit)).ConfigureAwait(false);
        var payload = new ActivityPayload
        {
            Items = lines.Select(line => new ActivityItemPayload
            {
                Id = line.Id,
                At = Moment(line.At),
                Direction = line.Direction switch
                {
                    ActivityDirection.Upload => "up",
                    ActivityDirection.Down => "down",
                    _ => "local",
                },
                Kind = BrareRio.Core.Index.LocalIndex.Text(line.Kind),
                Name = line.Name,
                Path = Shown(line.Path),
                Size = line.Size,
                Outcome = line.Succeeded ? "done" : "failed",
                Code = line.Code,
            }).ToList(),
        };
        return Reply(message, "activity", JsonSerializer.SerializeToNode(payload, BridgeJson.Default.ActivityPayload));
    }

    private JsonNode Transfers()
    {
        var payload = new TransfersPayload
        {
            Items = _service.Transfers.Snapshot().Select(t => new TransferPayload
            {
                Id = t.Id.ToString("d"),
                Direction = t.Direction == TransferDirection.Upload ? "up" : "down",
                Name = t.Name,
                Path = Shown(t.Path),
                Bytes = t.Bytes,
                Total = t.Total,
            }).ToList()
        };
        return JsonSerializer.SerializeToNode(payload, BridgeJson.Default.TransfersPayload)!;
    }

    private async Task<string> PauseAsync(BridgeMessage message)
    {
        var hours = 1.0;
        // An absent field keeps the one-hour default. A present field must be a finite JSON
        // number; the string "2" is refused. The later clamp maps 0.1 to a quarter hour and 48 to
        // 24 hours.
        if (Field(message, "hours") is { } asked && !Number(asked, out hours)) return Fail(message, "invalid_hours");
        return await ActAsync(message,
            () => _service.PauseUntil(DateTimeOffset.UtcNow + TimeSpan.FromHours(Math.Clamp(hours, 0.25, 24)))
        ).ConfigureAwait(false);
    }

    private async Task<string> RetryAsync(BridgeMessage message)
    {
        // Text accepts only a JSON string, so a numeric id is refused here rather than converted.
        if (!Text(Field(message, "id"), out var raw)) return Fail(message, "invalid_id");

        bool ok;
        // Ids with this prefix come only from the stuck-work rows that Problems builds, as "op:"
        // plus the work number (for example "op:42"). Any other id has to be an entry GUID.
        if (raw.StartsWith(WorkPrefix, StringComparison.Ordinal))
        {
            // NumberStyles.None accepts digits only. "op:-1", "op: 7", "op:+7" and a bare "op:"
            // are all refused, so a work id is never zero-padded guesswork or negative.
            if (!long.TryParse(raw.AsSpan(WorkPrefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out var work))
                return Fail(message, "invalid_id");
            ok = await Task.Run(() => _service.RetryWork(work)).ConfigureAwait(false);
        }
        else
        {
            // One shape, or it is not an id at all: a guess here is a guess about somebody's file.
            if (!Guid.TryParseExact(raw, "D", out var id)) return Fail(message, "invalid_id");
            ok = await Task.Run(() => _service.Retry(id)).ConfigureAwait(false);
        }
        // False from either retry means the service did not know the id, and that is reported
        // differently from a malformed id.
        return ok ? Reply(message, "status", Status()) : Fail(message, "unknown_entry");
    }

    /// <summary>
    /// Path is three cases and the page means them by omitting or naming it. An identifier is not one: it
    /// only names something that may since have moved, and the index is where it is asked after.
    /// </summary>
    private string OpenFolder(BridgeMessage message)
    {
        var asked = Field(message, "path");
        // An absent member and a JSON null both come back as a null node, and both mean the sync
        // root.
        if (asked is null || asked.GetValueKind() == JsonValueKind.Null)
        {
            if (!Directory.Exists(_service.Root)) return Fail(message, "not_found");
            _desktop.ShowFolder(_service.Root);
            return Ok(message);
        }
        // A present member that is not this shape is malformed, not innocent: the sender means to aim
        // somewhere deliberately, and refusing is the only answer that does not guess which
        // deliberately the sender meant.
        if (!Text(asked, out var relative)) return Fail(message, "invalid_path");
        // An empty string is treated the same as an absent path.
        if (relative.Length == 0)
        {
            if (!Directory.Exists(_service.Root)) return Fail(message, "not_found");
            _desktop.ShowFolder(_service.Root);
            return Ok(message);
        }
        // A relative path that RootPaths.TryResolve does not accept under the root is refused.
        // Nothing is opened for it.
        if (!RootPaths.TryResolve(_service.Root, relative, out var target)) return Fail(message, "refused");
        // A directory is tried before a file. A file is shown through ShowFile rather than opened
        // as a folder.
        if (Directory.Exists(target)) _desktop.ShowFolder(target);
        else if (File.Exists(target)) _desktop.ShowFile(target);
        else return Fail(message, "not_found");
        return Ok(message);
    }

    private string OpenLog(BridgeMessage message)
    {
        var folder = Journal.Folder;
        // CreateDirectory does nothing when the folder exists. A folder that was never written is
        // created, so that it can still be shown.
        try { Directory.CreateDirectory(folder); }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            return Fail(message, "not_found");      // no folder or no access: nothing to show
        }
        _desktop.ShowFolder(Installation.OutsideView(folder));
        return Ok(message);
    }

    private async Task<string> ExportAsync(BridgeMessage message)
    {
        // Without a save panel nothing is written at all, and the page gets a refusal rather than
        // a silent no-op.
        if (PickSaveFile is not { } pick) return Fail(message, "refused");
        var path = await pick(DiagnosticExport.SuggestedName(DateTimeOffset.Now)).ConfigureAwait(true);
        // A null or empty path is the user closing the panel. It is answered as a cancelled
        // export, not as an error.
        if (string.IsNullOrEmpty(path))
            return Reply(message, "export-diagnostics", JsonSerializer.SerializeToNode(
                new ExportPayload { Cancelled = true }, BridgeJson.Default.ExportPayload)!);

        // The state snapshot and the host facts are taken on the calling thread, before the work
        // moves to the thread pool.
        var state = Describe(WebViewVersion?.Invoke());
        var host = HostFacts?.Invoke();
        // This flag is set only after the stream has opened. If opening fails, for example on a
        // file that is locked, the catch must not delete a file this export never created.
        var created = false;
        try
        {
            // All of it off this thread, including the one the memo is kept for: the second
            // measurement behind the page's own numbers, taken without disturbing that clock.
            await Task.Run(async () =>
            {
                var system = await DebugArchive.DescribeSystemAsync(_service, host).ConfigureAwait(false);
                var sync = DebugArchive.DescribeEngine(_service, DateTimeOffset.UtcNow);
                var activity = DebugArchive.DescribeActivity(_service);
                // The using block closes the archive before the task completes, so the file is
                // complete and closed before the reply names it.
                using var stream = CreateExport(path);
                created = true;
                DebugArchive.Write(stream, state, system, sync, activity);
            }).ConfigureAwait(false);
            DebugTrace.Note("débogage", "archive exportée");
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            Journal.Note("diagnostic", exception);   // the error names nothing physical into the journal
            if (created) TryDelete(path);            // nothing was downloaded; an empty file helps nobody
            // The rethrow reaches HandleAsync's general catch, which answers with the exception's
            // type name as the error code.
            throw;                                   // the web side says download_failed and gives no path
        }
        // Only the name goes back: the archive carries the account's folder paths and the user's
        // home directory, and the page should not be able to read the chosen location until the user
        // shows it to them.
        return Reply(message, "export-diagnostics", JsonSerializer.SerializeToNode(
            new ExportPayload { Name = Path.GetFileName(path) }, BridgeJson.Default.ExportPayload)!);
    }

    private static void TryDelete(string path)
    {
        try { File.Delete(path); }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            Journal.Note("diagnostic", exception);
        }
    }

    /// <summary>
    /// These are lowercase to match JSON booleans. bool.ToString would give "True" and "False".
    /// </summary>
    private static string Flag(bool value) => value ? "true" : "false";

    /// <summary>
    /// What the section's text and its up-front estimate read off. All of it local and all of it
    /// snapshot: the next appended record or the next delivery gives a fresher one, and nothing
    /// running concurrently sees this one change while the file is being laid out.
    /// </summary>
    private DiagnosticState Describe(string? webView)
    {
        // The status is read once, so all the tally counts below come from the same snapshot.
        var status = _service.Status;
        var prefs = _service.Preferences;
        var backups = BackupTally();
        return new DiagnosticState
        {
            ExportedAt = Moment(DateTimeOffset.UtcNow),
            Version = AppVersion.Current,
            Channel = Installation.Current.Channel == ClientChannel.Production ? "production" : "development",
            WebView2 = webView,
            Locale = _service.Locale,
            Drive = _service.Drive.GetLeftPart(UriPartial.Authority),
            Issuer = _service.Issuer.GetLeftPart(UriPartial.Authority),
            Stage = _service.Stage.ToString().ToLowerInvariant(),
            Activity = Name(status.Activity),
            Reason = status.Because is { } reason ? TransferConditions.ErrorCode(reason) : null,
            Trouble = _service.Trouble,
            PausedUntil = Moment(_service.PausedUntil),
            LastSyncedAt = Moment(_service.LastSyncedAt),
            Counts = new Dictionary<string, long>
            {
                ["pending"] = status.Tally.Pending,
                ["queued"] = status.Tally.Queued,
                ["missing"] = status.Tally.Missing,
                ["failed"] = status.Tally.Failed,
                ["unsyncable"] = status.Tally.Unsyncable,
                ["refused_names"] = _service.RefusedNameCount,
                ["backup_pending"] = backups.Pending,
                ["backup_failed"] = backups.Failed,
                ["held_deletions"] = _service.HeldDeletions,
                ["used_bytes"] = status.UsedBytes,
                ["quota_bytes"] = status.QuotaBytes,
            },
            Settings = new Dictionary<string, string>
            {
                ["pause_on_metered"] = Flag(prefs.PauseOnMetered),
                ["pause_on_battery_saver"] = Flag(prefs.PauseOnBatterySaver),
                ["upload_limit_kbps"] = prefs.UploadLimitKbps.ToString(CultureInfo.InvariantCulture),
                ["download_limit_kbps"] = prefs.DownloadLimitKbps.ToString(CultureInfo.InvariantCulture),
                ["language"] = prefs.Language,
                ["notifications"] = Flag(prefs.Notifications),
                ["exclusions"] = prefs.Exclusions.Count.ToString(CultureInfo.InvariantCulture),
            },
        };
    }

    private string OpenUrl(BridgeMessage message)
    {
        // The two things it may open, and nothing else: a browser that will run whatever a renderer
        // hands it is an open redirect with extra steps. userinfo and everything outside the
        // cluster's own hosts are refused rather than stripped, so that "https://drive.example@evil.example"
        // cannot be mistaken at the box for the right site (RFC 3986 3.2.1).
        if (!Text(Field(message, "url"), out var raw)
            || !Uri.TryCreate(raw, UriKind.Absolute, out var uri)
            || uri.Scheme is not ("https" or "http")
            || !string.IsNullOrEmpty(uri.UserInfo) || !Allowed(uri)) return Fail(message, "refused");
        // http passes the scheme test but is browsed only when the drive or account address itself
        // uses http, because SameOrigin also compares schemes.
        _desktop.Browse(uri);
        return Ok(message);
    }

    /// <summary>
    /// The page's "service unavailable" buttons: our own page, on our own host, which the watcher
    /// already knows -- so the message names no address, and this one takes none. <see cref="Allowed"/>
    /// alone could not have: its second route is the account-pages host, which is where the user's own
    /// files are served from, and this message is never about that one.
    /// </summary>
    private string OpenStatusPage(BridgeMessage message)
    {
        // With no watcher, or a watcher without a page address, nothing is opened.
        if (StatusWatcher?.PageAddress is not { } address) return Fail(message, "refused");
        _desktop.Browse(address);
        return Ok(message);
    }

    /// <summary>Our own pages only; "the other host" is the shared one the endpoints divide the path on.</summary>
    private bool Allowed(Uri address)
    {
        if (SameOrigin(address, _service.Drive)) return true;
        // An AccountUrl that is missing or does not parse leaves the drive origin as the only
        // allowed one.
        return _service.AccountUrl is { } account && Uri.TryCreate(account, UriKind.Absolute, out var pages)
            && SameOrigin(address, pages);
    }

    private async Task<string> SignOutAsync(BridgeMessage message)
    {
        // Nothing cleared means nothing asked: the "Also erase" box exists to not be left ticked.
        var erase = false;
        // Only a JSON true or false is accepted. The string "true" is refused rather than being
        // read as a tick.
        if (Field(message, "erase") is { } asked && !Bool(asked, out erase)) return Fail(message, "invalid_erase");
        await Task.Run(() => _service.SignOutAsync(erase)).ConfigureAwait(false);
        return Reply(message, "status", Status());
    }

    private async Task<JsonNode> SettingsAsync(StartupState? startup = null)
    {
        // A frame that carries a change brings in the value it asked for, not a reading of the
        // registry that may still be printing it while it is being written.
        var login = startup ?? await _startup.ReadAsync().ConfigureAwait(false);
        var prefs = _service.Preferences;
        return JsonSerializer.SerializeToNode(new SettingsPayload
        {
            StartOnLogin = login.Enabled,
            StartOnLoginLocked = login.Locked,
            PauseOnMetered = prefs.PauseOnMetered,
            PauseOnBatterySaver = prefs.PauseOnBatterySaver,
            UploadLimitKbps = prefs.UploadLimitKbps,
            DownloadLimitKbps = prefs.DownloadLimitKbps,
            Language = prefs.Language,
            Notifications = prefs.Notifications,
            Exclusions = prefs.Exclusions,
        }, BridgeJson.Default.SettingsPayload)!;
    }

    /// <summary>
    /// Applies only what the frame carries, on whichever thread the page pressed the button. The
    /// login switch is the one thing in it that is not a file, and it is applied first so that the
    /// saved value is read back off the registry rather than assumed: Windows owns that answer and
    /// may refuse a write the user asked for.
    /// </summary>
    private async Task<string> SetSettingsAsync(BridgeMessage message)
    {
        // The page's limits are edited as numbers behind buttons, so a field a browser lets through
        // is a defect here, not a value to clamp quietly.
        var check = SettingsRules.Apply(_service.Preferences, message.Payload);
        // This first pass only screens out a malformed frame before it takes a place in the queue.
        // Its result is never written; the pass at the head of the queue is the one that counts.
        if (check.Error is { } refusedEarly) return Fail(message, refusedEarly);

        // Continuations run asynchronously so that the SetResult in the finally block does not run
        // the next waiter inline on this thread while this call is still unwinding.
        var mine = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        Task earlier;
        // Each call swaps itself in as the tail of the queue and keeps the task it replaced. The
        // swap happens under the lock so two callers can never take the same predecessor. Calls
        // therefore run one at a time, in the order they reached this line.
        lock (_settingsGate) (earlier, _settingsTurn) = (_settingsTurn, mine.Task);
        await earlier.ConfigureAwait(false);

        try
        {
            // The registry's word, read back here: Windows may refuse the write, and the readback is
            // what lets the page tell its user the value did not stick.
            StartupState? startup = null;
            // The login switch is touched only when the frame carried that field. A frame with
            // only limits never writes it.
            if (check.StartOnLogin is { } startOnLogin)
                startup = await _startup.SetAsync(startOnLogin).ConfigureAwait(false);

            var before = _service.Preferences;                   // re-read now, never the pre-await snapshot
            // The frame is applied again to the preferences as they stand after the wait. An
            // earlier turn may have changed them, and writing the pre-wait result would undo that
            // turn's change.
            var change = SettingsRules.Apply(before, message.Payload);
            if (change.Error is { } refused) return Fail(message, refused);
            // When the frame changes nothing, the settings file is not written, and the reply is
            // still a full settings frame.
            if (!change.Settings.SameAs(before))
            {
                // A write that loses to a file lock answers "busy" and leaves the saved
                // preferences as they were.
                try { await Task.Run(() => _service.UpdateSettings(change.Settings)).ConfigureAwait(false); }
                catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
                {
                    Journal.Note("réglages", exception.GetType().Name);   // nothing of the account's in either
                    return Fail(message, "busy");     // the next turn re-reads what this one lost the race for
                }
            }
            // The login state comes from SetAsync's readback when the frame asked for a change.
            // Otherwise it is null here, and SettingsAsync reads the switch fresh.
            return Reply(message, "settings", await SettingsAsync(startup).ConfigureAwait(false));
        }
        finally { mine.SetResult(); }                       // the next switch is not held up by this one's throw
    }

    /// <summary>Never a failure to show: the page falls back to the gradient on any answer but a picture.</summary>
    private async Task<string> AvatarAsync(BridgeMessage message)
    {
        // Off the caller's thread: the getter may be waiting out its own backoff, and nothing the
        // page has asked for should queue behind a cosmetic.
        string? image;
        // Only these three failure types become "no picture". Any other exception reaches
        // HandleAsync and comes back as a failure.
        try { image = await Task.Run(() => _service.AvatarAsync()).ConfigureAwait(false); }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException or IOException)
        {
            image = null;
        }
        return Reply(message, "avatar",
            JsonSerializer.SerializeToNode(new AvatarPayload { Data = image }, BridgeJson.Default.AvatarPayload)!);
    }

    /// <summary>
    /// What this folder holds on disk, and the pins under it, asked off the page's own clock: nothing like
    /// it follows from a recount, because none of it is in the database's tallies at all.
    /// </summary>
    private async Task<string> LocalSpaceAsync(BridgeMessage message)
    {
        var space = await _service.MeasureSpaceAsync().ConfigureAwait(false);
        // A null pinned list is sent as an empty list, so the page always receives an array.
        var payload = new LocalSpacePayload
        {
            HydratedBytes = space.HydratedBytes,
            Files = space.Files,
            PinnedBytes = space.PinnedBytes,
            Pinned = (space.Pinned ?? Array.Empty<PinnedItem>()).Select(item => new PinnedPayload
            {
                Path = item.Path,
                Folder = item.Folder,
                Bytes = item.Bytes,
            }).ToList(),
        };
        return Reply(message, "local-space",
            JsonSerializer.SerializeToNode(payload, BridgeJson.Default.LocalSpacePayload)!);
    }

    /// <summary>
    /// Frees the space the synced folder's downloaded copies take. A "busy" answer when the service
    /// has nothing to report, so the page can try again.
    /// </summary>
    private async Task<string> FreeSpaceAsync(BridgeMessage message)
    {
        // A null report means the service could not free space just now, and the page may ask
        // again.
        if (await _service.FreeSpaceAsync().ConfigureAwait(false) is not { } report) return Fail(message, "busy");
        var payload = new FreedPayload
        {
            FreedBytes = report.FreedBytes,
            Files = report.Files,
            Skipped = report.Skipped,
        };
        return Reply(message, "free-space",
            JsonSerializer.SerializeToNode(payload, BridgeJson.Default.FreedPayload)!);
    }

    /// <summary>
    /// The backup folders and the suggested ones, as the page draws them. Empty lists when there is no
    /// backup service, which is the case between accounts.
    /// </summary>
    private JsonNode Backups(bool? cancelled = null)
    {
        // The backup service is read once, so both lists come from the same instance even if the
        // property changes during the call.
        var backups = _service.Backups;
        return JsonSerializer.SerializeToNode(new BackupsPayload
        {
            Items = backups is null
                ? Array.Empty<BackupPayload>()
                : backups.List().Select(folder => Describe(folder)).ToList(),
            Suggestions = backups is null
                ? Array.Empty<KnownFolderPayload>()
                : backups.Suggestions().Select(folder => Describe(folder)).ToList(),
            Cancelled = cancelled,
        }, BridgeJson.Default.BackupsPayload)!;
    }

    /// <summary>
    /// Adds a backup folder: a suggested one named by its key, or otherwise one the folder chooser
    /// returns. A machine limited to the suggested folders gets no chooser.
    /// </summary>
    private async Task<string> AddBackupAsync(BridgeMessage message)
    {
        var key = Field(message, "key");
        // An absent key and a JSON null key both mean "use the chooser". Any other value must be a
        // string naming a suggestion.
        var keyed = key is not null && key.GetValueKind() != JsonValueKind.Null;
        // The policy answer is checked before the backup service, so a restricted machine hears
        // "known folders only" even between accounts.
        if (KnownFoldersOnly && !keyed) return Fail(message, "known_folders_only");
        if (_service.Backups is not { } backups) return Fail(message, "busy");

        string? path;
        if (keyed)
        {
            if (!Text(key, out var named)) return Fail(message, "invalid_key");
            // The path always comes from the suggestion list, matched by exact ordinal key. The
            // page's text never becomes a path here.
            path = backups.Suggestions().FirstOrDefault(k => string.Equals(k.Key, named, StringComparison.Ordinal))?.LocalPath;
            if (path is null) return Fail(message, "not_found");
        }
        else
        {
            if (_pickFolder is null) return Fail(message, "refused");
            path = await _pickFolder().ConfigureAwait(true);
            // A cancelled chooser is answered with the current list flagged as cancelled, not with
            // an error.
            if (string.IsNullOrEmpty(path))
                return Reply(message, "backups", await Task.Run(() => Backups(cancelled: true)).ConfigureAwait(false));
        }
        await Task.Run(() => backups.Add(path)).ConfigureAwait(false);
        return Reply(message, "backups", await Task.Run(() => Backups()).ConfigureAwait(false));
    }

    private async Task<string> ToggleBackupAsync(BridgeMessage message)
    {
        // The enabled flag must be present and a JSON bool. An absent flag is refused rather than
        // defaulting to off.
        if (!Bool(Field(message, "enabled"), out var enabled)) return Fail(message, "invalid_enabled");
        return await ChangeBackupAsync(message, (backups, id) => backups.SetEnabled(id, enabled)).ConfigureAwait(false);
    }

    /// <summary>One change to one backup folder, named by its id, answered with the whole list.</summary>
    private async Task<string> ChangeBackupAsync(BridgeMessage message, Action<IBackupService, long> change)
    {
        // Ids must be whole numbers above zero, so 0, -1 and 1.5 are all "invalid_id".
        if (!Identifier(message, out var id)) return Fail(message, "invalid_id");
        if (_service.Backups is not { } backups) return Fail(message, "busy");
        await Task.Run(() => change(backups, id)).ConfigureAwait(false);
        return Reply(message, "backups", await Task.Run(() => Backups()).ConfigureAwait(false));
    }

    private async Task<string> EstimateAsync(BridgeMessage message)
    {
        if (!Identifier(message, out var id)) return Fail(message, "invalid_id");
        if (_service.Backups is not { } backups) return Fail(message, "busy");
        var estimate = await Task.Run(() => backups.EstimateAsync(id)).ConfigureAwait(false);
        return Reply(message, "backup-estimate",
            JsonSerializer.SerializeToNode(Describe(estimate), BridgeJson.Default.EstimatePayload)!);
    }

    private static BackupPayload Describe(BackupFolder folder) => new()
    {
        Id = folder.Id,
        Name = folder.Name,
        Path = folder.LocalPath,
        RemotePath = folder.RemotePath,
        Enabled = folder.Enabled,
        Phase = folder.Phase.ToString().ToLowerInvariant(),
        Pending = folder.Pending,
        Failed = folder.Failed,
        LastRunAt = Moment(folder.LastRunAt),
        Bytes = folder.Bytes,
        Files = folder.Files,
        Code = folder.Code,
    };

    private static KnownFolderPayload Describe(KnownFolder folder) => new()
    {
        Key = folder.Key,
        Name = folder.Name,
        Path = folder.LocalPath,
        Added = folder.Added,
    };

    /// <summary>
    /// One level of the synced folder, and the space the client is using there: what is downloaded and
    /// what is not, measured off this thread, since the page asks when somebody opens a folder and
    /// nothing like this should be an answer somebody waited on. Never a failure to show: the page
    /// falls back to a list without the sizes on any other answer.
    /// </summary>
    private async Task<string> SyncedFoldersAsync(BridgeMessage message)
    {
        Guid? parent = null;
        if (Field(message, "parent") is { } asked)
        {
            if (!Text(asked, out var raw) || !Guid.TryParseExact(raw, "D", out var id))
                return Fail(message, "invalid_id");
            parent = id;
        }

        // All three reads share one trip to the thread pool. SelectedBytes is asked only at the
        // top level, so it is null inside a folder.
        var (folders, free, selected) = await Task.Run(() => (
            _service.SyncedFolders(parent), _service.FreeLocalBytes(), parent is null ? _service.SelectedBytes() : null)
        ).ConfigureAwait(false);

        // An empty answer at the top of a full copy is the one to be strict about: "nothing there" and
        // "the space cannot be measured" are not the same, and the whole-drive choice is the one that
        // fits the last of a disk, so a refusal that short changes the outcome rather than the
        // arithmetic. At the top of the other mode nothing is downloaded yet, so the estimate is by
        // name alone and the sizes are only the optimistic reading they are anyway, and inside a
        // folder the one already downloaded is exact where the other could only fit the name.
        if (folders is null && (parent is not null || _service.IsFullCopy))
            return Fail(message, "unknown_entry");

        var payload = new SyncedFoldersPayload
        {
            FullCopy = _service.IsFullCopy,
            FreeBytes = free,
            SelectedBytes = selected,
            Folders = (folders ?? Array.Empty<SyncedFolder>()).Select(folder => new SyncedFolderPayload
            {
                Id = folder.Id.ToString("D"),
                Name = folder.Name,
                Checked = folder.Checked,
                Inherited = folder.Inherited,
                HasFolders = folder.HasFolders,
                Bytes = folder.Bytes,
                Files = folder.Files,
            }).ToList(),
        };
        return Reply(message, "synced-folders",
            JsonSerializer.SerializeToNode(payload, FullCopyJson.Default.SyncedFoldersPayload)!);
    }

    /// <summary>
    /// Marks a folder to be kept, and checks the whole of it fits in the space left on this computer
    /// before anything is downloaded: a folder that does not fit is put back, so that the wait ends
    /// with a download that finished rather than several gigabytes and then a message.
    ///
    /// The worst case does not stop the choice: a file already there downloads again, because in the
    /// database "stored" is really "was never edited here", and what caused the download is gone with
    /// the uninstall this applies to. Measuring only what is genuinely missing would not have that
    /// property, because the answer then changes while the reinstall is still checking what is there.
    /// </summary>
    private async Task<string> CheckFolderAsync(BridgeMessage message)
    {
        if (FolderId(message) is not { } id) return Fail(message, "invalid_id");

        // One bundled answer, since every delivery in the shell is its own POST: the check and the space
        // behind it are two round trips otherwise, and the first use of this copy has exactly one item
        // on the page when it is drawn.
        var (bytes, free) = await Task.Run(() => (_service.FolderBytes(id), _service.FreeLocalBytes())).ConfigureAwait(false);
        // Null bytes means the service has no folder with this id.
        if (bytes is null) return Fail(message, "unknown_entry");
        // Unmeasurable is not crowded: the page's own estimate is the one that refuses then, and a
        // refusal here on no number would be this code guessing the page wrong.
        if (free is { } space && bytes.Value > space - SyncService.LocalMargin)   // half a gigabyte kept free
        {
            // This is the same reserve and the same arithmetic as at first run: the folder's
            // worst-case size must fit in free space minus 512 MiB. When free space is unknown,
            // this check is skipped entirely.
            DebugTrace.Note("dossiers", $"cochage refusé, place {bytes.Value} o sur {space} o");
            return Fail(message, "local_space");
        }
        // False means the folder vanished between the measurement and the check.
        if (!await Task.Run(() => _service.CheckFolder(id)).ConfigureAwait(false))
            return Fail(message, "unknown_entry");      // gone between the two calls: say so, not success
        DebugTrace.Note("dossiers", $"coché {id:D}");
        return Reply(message, "check-folder", null);
    }

    /// <summary>Off again, with the next pass leaving the folder's downloaded copy where it is.</summary>
    private async Task<string> UncheckFolderAsync(BridgeMessage message)
    {
        if (FolderId(message) is not { } id) return Fail(message, "invalid_id");
        if (!await Task.Run(() => _service.UncheckFolder(id)).ConfigureAwait(false))
            return Fail(message, "unknown_entry");
        DebugTrace.Note("dossiers", $"décoché {id:D}");
        return Reply(message, "uncheck-folder", null);
    }

    /// <summary>
    /// Leaves the page having chosen what to keep: the engine is brought up on the choice, and that
    /// needs every box resolved, which only the page knows once it has been used. Same crowdedness
    /// test as checking a folder afterwards, with the same honest worst case; the page says it again
    /// inside the button, since the number is what ended the path that opened the page at all.
    /// </summary>
    private async Task<string> SetupFoldersAsync(BridgeMessage message)
    {
        var (selected, free) = await Task.Run(() => (_service.SelectedBytes(), _service.FreeLocalBytes())).ConfigureAwait(false);
        // Unlike CheckFolderAsync, an unmeasurable selection here is a retry, not an unknown
        // entry.
        if (selected is null) return Fail(message, "busy");             // unmeasurable: try again
        // 512 MiB is 536,870,912 bytes. With 10 GiB free (10,737,418,240 bytes) the ceiling is
        // 10,200,547,328 bytes, so a selection of exactly 10 GiB is refused. With less than 512
        // MiB free the ceiling goes negative, and any selection, even one of zero bytes, is
        // refused.
        if (free is { } space && selected.Value > space - SyncService.LocalMargin)   // half a gigabyte kept free
        {
            DebugTrace.Note("dossiers", $"premier choix refusé, place {selected.Value} o sur {space} o");
            return Fail(message, "local_space");
        }
        // False means the folder choice was no longer pending. That is answered as busy rather
        // than as a refusal.
        if (!await Task.Run(_service.ConfirmFolders).ConfigureAwait(false))
            return Fail(message, "busy");       // no longer pending: a second press, or one still settling
        return Reply(message, "setup", await Task.Run(() => Setup()).ConfigureAwait(false));
    }

    /// <summary>The folder member on the folder requests, validated the same way everywhere it is asked for.</summary>
    private static Guid? FolderId(BridgeMessage message)
    {
        if (!Text(Field(message, "id"), out var raw) || !Guid.TryParseExact(raw, "D", out var id)) return null;
        return id;
    }

    /// <summary>
    /// First run, this app only. Set by the wiring when the policy has pinned the drive somewhere: the page
    /// then has no folders screen, only its account half, and the engine's own sanity check would refuse the
    /// folder write before a download is built against the path it named or a tree stands where the machine's
    /// owner put none.
    /// </summary>
    public bool FixedLocation { get; init; }

    /// <summary>
    /// First run, refusing "where is your folder", and the shell half of this page. Set by the wiring from
    /// <c>SyncPolicy.SetupMode</c>, which is already built before the page is: the arm reports
    /// <c>RequiresSetup</c> here, and <c>setup-folders</c> keeps pressing in place under this one carrying no
    /// selection of its own. The numbers the other machine wrote are then the whole of it, and are what sizes
    /// the page's working set. False everywhere else, where every one of these questions has an answer that
    /// makes owning it a regression.
    /// </summary>
    public bool KnownFoldersOnly { get; init; }

    /// <summary>
    /// The release this build takes. The bridge does not choose it: the shell does, once, where
    /// the installation it will ask is already named.
    /// </summary>
    public IUpdates Updates { get; init; }

    /// <summary>
    /// The shell's questions, answered the one way an ask is.
    /// </summary>
    private async Task<string> OnceAsync(BridgeMessage message) => message.Kind switch
    {
        "setup" => Reply(message, "setup", await Task.Run(() => Setup()).ConfigureAwait(false)),
        "setup-sign-in" => await SetupSignInAsync(message).ConfigureAwait(false),
        "setup-cancel-sign-in" => await SetupBackAsync(message, false).ConfigureAwait(false),
        "setup-switch-account" => await SetupBackAsync(message, true).ConfigureAwait(false),
        "setup-pick-location" => await PickLocationAsync(message).ConfigureAwait(false),
        "setup-default-location" => await SetupAsync(message, run => run.ProposeDefault()).ConfigureAwait(false),
        "setup-location" => await ChooseLocationAsync(message).ConfigureAwait(false),
        "setup-estimate" => await SetupEstimateAsync(message).ConfigureAwait(false),
        "setup-reminded" => await SetupSavedAsync(message, run => run.Remind()).ConfigureAwait(false),
        "setup-done" => await SetupSavedAsync(message, run => run.Complete() | _service.ConfirmFolders()).ConfigureAwait(false),
        "setup-folders" => await SetupFoldersAsync(message).ConfigureAwait(false),
        "update-check" => await UpdateAsync(message, Updates.CheckAsync).ConfigureAwait(false),
        "update-install" => await UpdateAsync(message, Updates.InstallAsync).ConfigureAwait(false),
        "backup-pick" => await PickBackupAsync(message).ConfigureAwait(false),
        "backup-add-picked" => await AddPickedAsync(message).ConfigureAwait(false),
        _ => Fail(message, "unknown_kind"),
    };

    // ---- First run --------------------------------------------------------

    /// <summary>
    /// What the setup page draws, in the one place it is composed: the guarded turns below and the
    /// folder chooser's refusal all need it, and an answer composed in two places drifts apart.
    /// </summary>
    private JsonNode Setup(bool? cancelled = null)
    {
        var run = _service.FirstRun;
        var phase = Phase(run);
        // Asked in one place rather than narrowing on a condition a reader has to hold next to the
        // chooser: a drive already in place answers with a proposal for a machine that is told to
        // leave it alone too, which is maintenance and nobody's second chance.
        var location = phase is "welcome" or "signing_in" or "location" ? run.Location() : null;
        return JsonSerializer.SerializeToNode(new SetupPayload
        {
            Pending = run.Pending,
            Phase = phase,
            Location = location is null ? null : new LocationPayload
            {
                Path = location.Folder,
                Refusal = location.Refusal,
                FreeBytes = location.FreeBytes,
                IsDefault = location.IsDefault,
            },
            Reminded = run.Reminded,
            Cancelled = cancelled,
            // Off the service's record and not the run's: the run forgets what was downloaded the turn
            // it is done, and this has to survive the launch.
            FoldersPending = _service.FoldersPending,
        }, SetupJson.Default.SetupPayload)!;
    }

    /// <summary>One word for where the setup page is, read off the run and the service together.</summary>
    private string Phase(FirstRun run) => PhaseOf(run.Pending, run.AwaitingRoot, run.RootChosen, _service.Stage);

    /// <summary>
    /// What the page is drawing, off saved state alone. Among it: what the launch draws while the saved
    /// session is still being verified, long enough to wonder what is there to verify after a sign-out.
    /// </summary>
    /// <remarks>
    /// "Ready" after drawing what was downloaded until the edge is checked: that is the engine paused
    /// because there is nothing it may still be talking to, and the screen behind this spinner already
    /// tells the same story.
    /// </remarks>
    internal static string PhaseOf(bool pending, bool awaitingRoot, bool rootChosen, SyncStage stage)
    {
        // The checks are ordered. A finished run is "done" whatever else is set, and a chosen root
        // outranks a pending location question. For example, pending with a root chosen while the
        // stage is still Connecting gives "preparing".
        if (!pending) return "done";
        if (rootChosen) return stage == SyncStage.Running ? "ready" : "preparing";
        if (awaitingRoot) return "location";
        return stage == SyncStage.Connecting ? "signing_in" : "welcome";
    }

    private async Task<string> SetupSignInAsync(BridgeMessage message)
    {
        await Task.Run(() =>
        {
            // The start is allowed before sign-in begins, inside the same background call, so the
            // sign-in never runs ahead of it.
            _service.FirstRun.AllowStart();      // the time the question was asked, so a re-prompt is measured
            _service.SignIn();
        }).ConfigureAwait(false);
        return Reply(message, "setup", await Task.Run(() => Setup()).ConfigureAwait(false));
    }

    private async Task<string> SetupBackAsync(BridgeMessage message, bool switchAccount)
    {
        // The same guard the run's own checks hold: nothing has been downloaded yet in this state,
        // and the sweep is not being asked about here.
        var run = _service.FirstRun;
        // Backing out is allowed only while setup is pending and no root has been chosen. After
        // that, both "cancel" and "switch account" are refused.
        if (!run.Pending || run.RootChosen) return Fail(message, "refused");
        // Task.Run unwraps the Task returned by either branch, so the reply is built only after
        // the sign-out or switch has finished.
        await Task.Run(() => switchAccount ? _service.SwitchAccountAsync() : _service.SignOutAsync()).ConfigureAwait(false);
        return Reply(message, "setup", await Task.Run(() => Setup()).ConfigureAwait(false));
    }

    /// <summary>
    /// The "done" answer: saved, then the sync started. The start already has its own edge to stand at
    /// — neither drive nor account page refuses the name, and either one's next turn puts the press
    /// back — so the reply says what is true at that moment rather than waiting for it.
    /// </summary>
    private async Task<string> SetupSavedAsync(BridgeMessage message, Func<FirstRun, bool> step)
    {
        // For "setup-done" the step is Complete() | ConfirmFolders(). The non-short-circuit |
        // calls both methods, and the reply fails only when both return false.
        if (!await Task.Run(() => step(_service.FirstRun)).ConfigureAwait(false))
            return Fail(message, "not_saved");
        return Reply(message, "setup", await Task.Run(() => Setup()).ConfigureAwait(false));
    }

    private async Task<string> SetupAsync(BridgeMessage message, Action<FirstRun> step)
    {
        var reply = await Task.Run(() =>
        {
            step(_service.FirstRun);
            return Setup();
        }).ConfigureAwait(false);
        return Reply(message, "setup", reply);
    }

    /// <summary>
    /// On the UI thread, because the dialog's own plumbing is: a handler thread blocked inside a
    /// modal dialog would hold up every other reply behind it.
    /// </summary>
    private async Task<string> PickLocationAsync(BridgeMessage message)
    {
        // The policy check comes first, so a pinned location is reported as such even on a shell
        // that has no chooser.
        if (FixedLocation) return Fail(message, "fixed_location");
        if (_pickFolder is not { } pick) return Fail(message, "refused");
        // The continuation resumes on the caller's context, the same one the dialog was opened
        // from.
        var picked = await pick().ConfigureAwait(true);
        // Cancel counts: the page needs a true, because the start is already committed and only an
        // error would tell it to re-enable the button.
        if (string.IsNullOrEmpty(picked))
            return Reply(message, "setup", await Task.Run(() => Setup(cancelled: true)).ConfigureAwait(false));
        // The setup location is placed under the folder the user picked, through
        // DriveLocation.Under, rather than being the picked folder itself.
        return await SetupAsync(message, run => run.Propose(DriveLocation.Under(picked))).ConfigureAwait(false);
    }

    private async Task<string> ChooseLocationAsync(BridgeMessage message)
    {
        // Null means the choice was accepted. Any other string goes back to the page as its error
        // code.
        var refusal = await Task.Run(_service.FirstRun.Choose).ConfigureAwait(false);
        return refusal is null
            ? Reply(message, "setup", await Task.Run(() => Setup()).ConfigureAwait(false))
            : Fail(message, refusal);
    }

    /// <summary>
    /// What backing up one of the suggested folders is about to cost, asked by its key during setup.
    /// </summary>
    private async Task<string> SetupEstimateAsync(BridgeMessage message)
    {
        // The key must be a JSON string. Absent, null and numeric keys are refused.
        if (!Text(Field(message, "key"), out var key)) return Fail(message, "invalid_key");
        var backups = _service.Backups;
        if (backups is null) return Fail(message, "busy");                  // between accounts
        // Asked of the suggestions' own paths, and never of free text: the chooser that writes the web
        // page off the home directory does not exist on this copy, and a path field would be the
        // handler-style freedom this copy's policy gives a root away in the first place.
        var path = backups.Suggestions().FirstOrDefault(k => string.Equals(k.Key, key, StringComparison.Ordinal))?.LocalPath;
        // The key is case-sensitive, so a key with different casing is "not found".
        if (path is null) return Fail(message, "not_found");
        var estimate = await Task.Run(() => backups.EstimateAsync(path)).ConfigureAwait(false);
        return Reply(message, "backup-estimate",
            JsonSerializer.SerializeToNode(Describe(estimate), BridgeJson.Default.EstimatePayload)!);
    }

    /// <summary>
    /// A native chooser over the home directory, on the UI thread for the same reason the folder one
    /// is: the dialog's plumbing is not run off a handler thread. The folder stays in the engine and
    /// the answer goes back without it, stamped with the reply's own id; "add the picked one" means
    /// the same probe and is refused the same way.
    /// </summary>
    private async Task<string> PickBackupAsync(BridgeMessage message)
    {
        // The policy check runs before the service and chooser checks, for the same reason as in
        // AddBackupAsync.
        if (KnownFoldersOnly) return Fail(message, "known_folders_only");   // the dropdown is the only door
        if (_service.Backups is not { } backups) return Fail(message, "busy");       // between accounts
        if (_pickFolder is null) return Fail(message, "refused");                    // the checker's bridge
        var picked = await _pickFolder().ConfigureAwait(true);
        // The folder is cleared as soon as the dialog returns, before any other check. A cancelled
        // pick, or an estimate that throws, leaves nothing behind for a later add.
        Volatile.Write(ref _picked, null);                                          // never stale, cancelled or not
        if (string.IsNullOrEmpty(picked))
        {
            return Reply(message, "backup-pick",
                JsonSerializer.SerializeToNode(new PickPayload { Cancelled = true }, SetupJson.Default.PickPayload)!);
        }
        var estimate = await Task.Run(() => backups.EstimateAsync(picked)).ConfigureAwait(false);
        // The folder is stored only once the estimate has succeeded. An add can then only follow a
        // pick whose answer actually reached the page.
        Volatile.Write(ref _picked, picked);
        var trimmed = BackupPaths.Trim(picked);
        // Path.GetFileName returns an empty string for a root such as "/". The trimmed path is
        // then used as the display name.
        return Reply(message, "backup-pick",
            JsonSerializer.SerializeToNode(new PickPayload
            {
                Path = trimmed,
                Name = Path.GetFileName(trimmed) is { Length: > 0 } last ? last : trimmed,
                Estimate = Describe(estimate),
            }, SetupJson.Default.PickPayload)!);
    }

    private async Task<string> AddPickedAsync(BridgeMessage message)
    {
        if (_service.Backups is not { } backups) return Fail(message, "busy");
        // One use: the answer it stood for is not an answer twice, and a click that arrives without
        // the dialog having run does not get to add whatever anyone else picked since.
        var picked = Interlocked.Exchange(ref _picked, null);
        // Null here means no pick, a cancelled pick, or a pick that was already used.
        if (picked is null) return Fail(message, "not_found");              // nothing current to add
        await Task.Run(() => backups.Add(picked)).ConfigureAwait(false);
        return Reply(message, "backups", await Task.Run(() => Backups()).ConfigureAwait(false));
    }

    /// <summary>
    /// A queued guess turned into numbers, with the upload speed already inside it: this is what the
    /// estimate is for after all, that an hour of it would make a day on a line slower than the file.
    /// </summary>
    private EstimatePayload Describe(BackupEstimate estimate)
    {
        var limit = _service.Preferences.UploadBytesPerSecond;
        // A limit of zero or less is reported through RateIsLimit as "no limit", while the rate
        // still comes from the same UploadPace clamp.
        var rate = UploadPace.For(limit);                   // the same clamp the scheduler reads the limit under
        return new EstimatePayload
        {
            Files = estimate.Files,
            Bytes = estimate.Bytes,
            AvailableBytes = estimate.AvailableBytes,
            Fits = estimate.Fits,
            TooLarge = estimate.TooLarge,
            Seconds = UploadPace.Seconds(estimate.Bytes, rate),
            RateBytesPerSecond = rate,
            RateIsLimit = limit > 0,
        };
    }

    /// <summary>
    /// Asked in the one flow that will use the answer, so that pressing "Check" inside the hour-long
    /// request does not start a second one behind the first. Runs outside the gate; the shell reads
    /// the answer it stored, whichever check got to it first.
    /// </summary>
    private static async Task<string> UpdateAsync(BridgeMessage message, Func<CancellationToken, Task<UpdateCheck>> ask)
    {
        // The check or install runs with no cancellation, and the method touches no instance
        // state.
        var result = await Task.Run(() => ask(CancellationToken.None)).ConfigureAwait(false);
        var payload = new UpdatePayload
        {
            State = result.State switch
            {
                UpdateState.Unpackaged => "unpackaged",
                UpdateState.Unmanaged => "unmanaged",
                UpdateState.UpToDate => "up_to_date",
                UpdateState.Available => "available",
                // A newer version already installed is one the page offers to restart into.
                UpdateState.UpdateInstalled => "available",
                UpdateState.Required => "required",
                _ => "failed",
            },
            Code = result.Code,
            Version = AppVersion.Current,  // running right now, never the version a check read at some earlier point
        };
        // Both the check and the install answer with the single kind "update".
        return Reply(message, "update", JsonSerializer.SerializeToNode(payload, SetupJson.Default.UpdatePayload)!);
    }

    private async Task<string> SignInAsync(BridgeMessage message)
    {
        await Task.Run(_service.SignIn).ConfigureAwait(false);
        return Reply(message, "status", Status());
    }

    /// <summary>Runs one engine action off the caller's thread and answers with the fresh status.</summary>
    private async Task<string> ActAsync(BridgeMessage message, Action action)
    {
        // Task.Run(Action) only waits for the action itself. The status is then read after it
        // returns.
        await Task.Run(action).ConfigureAwait(false);
        return Reply(message, "status", Status());
    }

    // ---- Wire plumbing ----------------------------------------------------

    /// <summary>
    /// A named member that is not a string does not exist for this shape of answer. Only the named
    /// member counts: a handler that prods at <c>payload</c> must be refused, not connected to an
    /// unrelated target (see <see cref="BridgeMessage"/>).
    /// </summary>
    private static JsonNode? Field(BridgeMessage message, string name)
        => message.Payload is JsonObject bag && bag.TryGetPropertyValue(name, out var value) ? value : null;

    private static bool Text(JsonNode? node, out string value)
    {
        value = string.Empty;
        // The kind is checked before GetValue, so a number or an object returns false instead of
        // throwing.
        if (node is not JsonValue json || json.GetValueKind() is not JsonValueKind.String) return false;
        value = json.GetValue<string>();
        return true;
    }

    private static bool Bool(JsonNode? node, out bool value)
    {
        value = false;
        // Only literal true or false is accepted. 0, 1 and "false" are refused.
        if (node is not JsonValue json || json.GetValueKind() is not (JsonValueKind.True or JsonValueKind.False)) return false;
        value = json.GetValue<bool>();
        return true;
    }

    /// <summary>
    /// The page's one number kind. JSON has no integer: <c>15</c> on the wire becomes <c>15d</c> in a
    /// <see cref="JsonNode"/>, and reading it back as <c>long</c> raises <see cref="OverflowException"/>
    /// (an <see cref="ArithmeticException"/>) when the value is not a whole number. This bridge is a
    /// trust boundary and a handler message is allowed to be any shape, so round trip first and convert
    /// once that is satisfied, rather than letting one handler message escape as an exception instead
    /// of an <c>invalid_wire</c> reply.
    /// </summary>
    private static bool Number(JsonNode? node, out double value)
    {
        value = 0;
        // Infinities and NaN are refused here, so Math.Clamp and the later casts never see them.
        return node is JsonValue json
            && json.GetValueKind() is JsonValueKind.Number
            && json.TryGetValue(out value)
            && double.IsFinite(value);
    }

    /// <summary>
    /// The one whole-number open: a handler message is any shape, and the JSON number kind is a
    /// double, so a value is claimed only when it rounds back to itself
    /// </summary>
    private static bool Whole(JsonNode? node, out long value)
    {
        value = 0;
        // The Floor comparison turns away fractions such as 1.5. NaN and infinities never get
        // here, because Number already refused them.
        if (!Number(node, out var number)
            || number != Math.Floor(number)
            || Math.Abs(number) > (double)long.MaxValue / 2) return false;
        value = (long)number;
        return true;
    }

    /// <summary>
    /// An identifier is one: a whole number above zero, from anyone. Everything with a database id
    /// asks it the same way, so a message that is not one is not any message of that kind.
    /// </summary>
    private static bool Identifier(BridgeMessage message, out long id)
        => Whole(Field(message, "id"), out id) && id > 0;

    /// <summary>
    /// The value is shifted to UTC and the sub-second digits are dropped. An offset of +02:00 comes
    /// out two hours earlier, with a Z suffix.
    /// </summary>
    private static string? Moment(DateTimeOffset? at)
        => at?.UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);

    private static bool SameOrigin(Uri a, Uri b)
        => string.Equals(a.Scheme, b.Scheme, StringComparison.OrdinalIgnoreCase)
        && string.Equals(a.Host, b.Host, StringComparison.OrdinalIgnoreCase)
        && a.Port == b.Port;

    /// <summary>
    /// The label the gauge paints orange. Shared by the live page and what an export records about
    /// it, so that the file's "current state" cannot drift from the screen it was exported from.
    /// </summary>
    private static string Name(SyncActivity activity) => activity switch
    {
        SyncActivity.SignedOut => "signed-out",
        SyncActivity.Error => "error",
        SyncActivity.Offline => "offline",
        SyncActivity.Paused => "paused",
        SyncActivity.Working => "working",
        _ => "up-to-date",
    };

    /// <summary>A plain acknowledgement with an empty payload.</summary>
    private static string Ok(BridgeMessage message) => Reply(message, "ok", new JsonObject());

    /// <summary>The reply to a question: the asker's id, what it was about, what it found out.</summary>
    private static string Reply(BridgeMessage message, string kind, JsonNode? payload) => JsonSerializer.Serialize(new BridgeMessage
    {
        Id = message.Id,
        Kind = kind,
        Payload = payload,
    }, BridgeJson.Default.BridgeMessage);

    /// <summary>
    /// A failure repeats the request's own kind and carries no payload. The page matches it by id.
    /// </summary>
    private static string Fail(BridgeMessage message, string error) => JsonSerializer.Serialize(new BridgeMessage
    {
        Id = message.Id,
        Kind = message.Kind,
        Error = error,
    }, BridgeJson.Default.BridgeMessage);
}
