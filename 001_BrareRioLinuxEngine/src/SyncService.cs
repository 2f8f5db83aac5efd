using System.Diagnostics;
using System.Text.Json;
using BrareRio.Core.Api;
using BrareRio.Core.Auth;
using BrareRio.Core.Engine;
using BrareRio.Core.Index;
using BrareRio.Core.Sync;
using BrareRio.Core.Transfer;
using BrareRio.Linux.Engine.Backups;
using BrareRio.Linux.Engine.CloudFiles;

namespace BrareRio.Linux.Engine;

public sealed partial class SyncService : IDisposable
{
    private readonly SyncSettings _settings;
    private readonly Lock _gate = new();
    private readonly Func<DateTimeOffset> _now;
    private readonly SettingsStore _store;

    /// <summary>The exclusions to keep out of both trees.</summary>
    private readonly SyncExclusions _exclusions;
    private readonly DownloadSuspension _suspension;
    private Hydrations? _hydrationWatch;
    private readonly SyncedMark _synced;
    private readonly Throttle _uploads = new();
    private readonly Throttle _downloads = new();
    private readonly CancellationTokenSource _life = new();
    private readonly RootOwner _owner;
    private readonly FirstRun _firstRun;

    /// <summary>
    /// Set when switching accounts and cleared once a session opens, so the
    /// browser opens to ask for credentials again.
    /// </summary>
    private volatile bool _askCredentials;

    private readonly SessionMemory _memory;

    /// <summary>Replaced wholesale on every settings write, so a reader never locks mid-build.</summary>
    private volatile ClientSettings _preferences;
    private readonly SeenLately _hydrated = new();
    private readonly SeenLately _hydrationFailures = new();
    private HttpClient? _discovery;
    private Session? _session;
    private LocalIndex? _index;
    private SyncStatus _status = SyncStatus.SignedOut;
    private IReadOnlySet<OperationKind> _withheld = new HashSet<OperationKind>();
    private SystemConditions? _conditions;
    private FetchDispatcher? _fetches;
    private SyncRootConnection? _connection;
    private PlaceholdersNative? _placeholders;
    private FullCopy.ConfinedRoot? _confined;
    private FullCopy.CopyLayer? _copy;
    private PendingWork? _work;
    private DiskScanner? _scanner;
    private SyncPlanner? _planner;
    private SyncWorker? _worker;
    private DiskWatcher? _watcher;
    private IBackupService? _backups;
    private readonly SemaphoreSlim _feedWake = new(0, 1);

    private Uploader? _uploader;
    private readonly Lock _sweepGate = new();
    private readonly Lock _settingsGate = new();
    private CancellationTokenSource? _stop;
    private CancellationTokenSource? _run;
    private Task? _starting, _draining, _tending;
    private int _pulling;
    private int _readingAccount;
    private int _freeing;
    private volatile bool _uploadedSinceAccount;

    /// <summary>Now.UtcTicks of the last account read.</summary>
    private long _accountReadAt;

    private readonly Lock _stopping = new();
    private volatile bool _signingOut;
    private Guid _tenant;
    private bool _registeredHere;
    private bool _disposed;
    private DateTimeOffset? _pausedUntil;
    private volatile bool _resumedWithoutIndex;
    private Timer? _retryTimer;
    private SystemConditions? _awaitingNetwork;
    private int _retries;
    private int _retryEpoch;
    private int _sweepAsks;
    private CancellationToken _sweepToken;
    private AccountInfo? _account;
    private ProfileInfo? _profile;
    private long _latestActivity;
    private SpaceSample _space;
    private Face _face;
    private volatile bool _serverEnded;
    private CancellationToken _calledOff, _replaced;
    private volatile bool _awaitingBrowser;
    private PauseReason? _hold;
    private long? _roomSeen;
    private volatile bool _roomWanted;
    private long _refusedSince;
    private int _problemsKey;
    private volatile IReadOnlyList<string> _longPaths = Array.Empty<string>();
    private volatile IReadOnlyList<RefusedName> _refusedNames = Array.Empty<RefusedName>();

    private Timer? _pauseTimer, _holdTimer;

    /// <summary>Set when the remembered ending came from the server.</summary>
    private volatile bool _endRemembered;

    private const int MaxAvatarBytes = 2 * 1024 * 1024;

    /// <summary>The avatar as a data URI, keyed by the link it was made from.</summary>
    private (string key, string uri)? _avatar;

    private volatile bool _reclaimNeeded;
    private BackupRoots? _backupRoots;

    private long _heldBytes;
    private volatile IReadOnlyList<Guid> _held = Array.Empty<Guid>();
    private IReadOnlyList<Guid> _confirmedDeletions = Array.Empty<Guid>();

    private int _downloadsRefused;

    private long _stirredAt;
    private volatile bool _windowOpen;
    private volatile bool _sessionLocked;
    private volatile string? _refusal;
    private string? _feedNoted;
    private Exception? _damage;
    private int _rebuilding;
    private SyncStage _stage;

    public const long LocalMargin = 512L * 1024 * 1024;

    private LeftOutCount _leftOut;
    private int _leftOutCounting;
    private int _removals;
    private DeletionGate? _deletions;
    private int _longPathCount;
    private int _longPathsKey;
    private int _refusedNameCount;

    internal const int RestoreRestarts = 3;
    private int _restorations;
    internal const string StraysKey = "strays_resync";

    public TransferBoard Transfers { get; } = new();

    internal Action<Guid> UnregisterRoot { get; set; } = SyncRootRegistration.Unregister;

    public SyncService(SyncSettings settings, Func<DateTimeOffset>? now = null)
    {
        ArgumentNullException.ThrowIfNull(settings);
        _settings = settings;
        _now = now ?? (() => DateTimeOffset.UtcNow);
        _synced = new SyncedMark(_now);
        _suspension = new DownloadSuspension(_now, settings.AccountHeldEvery);
        // Runs on the thread pool, off the thread that raised the change.
        _suspension.Changed += (_, _) => Task.Run(DownloadsMoved);
        _firstRun = new FirstRun(StateRoot, settings.GuidedFirstRun, settings.RootFolder, _now);
        Root = _firstRun.Root;
        _store = new SettingsStore(settings.SettingsFile ?? SettingsStore.DefaultPath);
        _owner = new RootOwner(Path.Combine(StateRoot, "root.json"));
        _preferences = _store.Load();
        _exclusions = SyncExclusions.With(_preferences.Exclusions);
        _uploads.BytesPerSecond = _preferences.UploadBytesPerSecond;
        _downloads.BytesPerSecond = _preferences.DownloadBytesPerSecond;
        // Starts from the signed-out status with an empty backup tally.
        _face = FaceOf(_status, default(BackupTally));
        _memory = new SessionMemory(Path.Combine(SignInFolder, "signed-out"));
    }

    public event EventHandler<SyncStatus>? StatusChanged;

    public event EventHandler<ActivityRecord>? Recorded;

    /// <summary>Where the local tree lives; known before a session exists.</summary>
    public string Root { get; private set; }
    public FirstRun FirstRun => _firstRun;

    /// <summary>True when the next sign-in asks for credentials rather than the session it has.</summary>
    internal bool AsksForCredentials => _askCredentials;
    public SyncStage Stage
    {
        get => _stage;
        private set
        {
            // Traced only on an actual change. Assigning the same stage is silent.
            if (_stage != value)
                DebugTrace.Note("étape", string.Create(System.Globalization.CultureInfo.InvariantCulture, $"{_stage} vers {value}"));
            _stage = value;
        }
    }

    public SyncStatus Status => _status;
    public string? Trouble { get; private set; }

    public OtherFamily? OtherInstalled { get; private set; }

    /// <summary>True while the browser step is the one underway.</summary>
    public bool AwaitingBrowser => _awaitingBrowser;
    public bool SignInEndRemembered => _endRemembered;
    /// <summary>True while sync is paused on purpose.</summary>
    public bool Paused => _pausedUntil is { } until && _now() < until;
    /// <summary>When the pause lapses, or null when sync is running.</summary>
    public DateTimeOffset? PausedUntil => Paused ? _pausedUntil : null;
    /// <summary>
    /// The email prefers the account's own record, while the name below prefers the profile. Empty
    /// values fall through to the other source.
    /// </summary>
    public string? AccountEmail => Filled(_account?.User.Email) ?? Filled(_profile?.Email);
    public string? AccountName => Filled(_profile?.Name) ?? Filled(_account?.User.Name);
    public string? AvatarKey => Filled(_profile?.Picture);

    /// <summary>
    /// The account's picture as a data URI, kept for the run and keyed by the
    /// link it was fetched from — a refreshed profile with a new link fetches
    /// again. A refused link, a refused answer or an image too large returns
    /// null and the caller keeps its initial.
    /// </summary>
    public async Task<string?> AvatarAsync(CancellationToken cancellationToken = default)
    {
        var link = AvatarKey;
        // Only the issuer's own host serves the picture, so a profile cannot
        // turn this client into a fetcher of arbitrary URLs.
        if (link is null
            || !Uri.TryCreate(link, UriKind.Absolute, out var source)
            || !string.Equals(source.Scheme, _settings.Issuer.Scheme, StringComparison.OrdinalIgnoreCase)
            || !string.Equals(source.Host, _settings.Issuer.Host, StringComparison.OrdinalIgnoreCase)
            || source.Port != _settings.Issuer.Port) return null;
        // The cached URI is reused only for the same link. A new link fetches again and replaces
        // the cache.
        if (_avatar is var (cached, uri) && cached == link) return uri;
        using var answer = await Avatars.GetAsync(source, HttpCompletionOption.ResponseHeadersRead,
            cancellationToken).ConfigureAwait(false);
        var type = answer.Content.Headers.ContentType?.MediaType;
        if (!answer.IsSuccessStatusCode
            || type is not ("image/jpeg" or "image/png" or "image/webp" or "image/gif")
            || answer.Content.Headers.ContentLength > MaxAvatarBytes) return null;
        await using var body = await answer.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        using var buffer = new MemoryStream();
        var chunk = new byte[81_920];
        // Bounded by hand as well as by the declared length: a stale or absent
        // one must not let the endpoint stream the client into growing memory.
        int count;
        while ((count = await body.ReadAsync(chunk, cancellationToken).ConfigureAwait(false)) > 0)
        {
            // Exceeding the cap returns null before anything is cached, so the next call tries
            // again.
            if (buffer.Length + count > MaxAvatarBytes) return null;
            buffer.Write(chunk, 0, count);
        }
        // GetBuffer avoids a copy. Its spare capacity is excluded by passing the written length.
        uri = $"data:{type};base64,{Convert.ToBase64String(buffer.GetBuffer(), 0, (int)buffer.Length)}";
        _avatar = (link, uri);
        return uri;
    }
    public string? AccountUrl => Filled(_account?.User.AccountUrl);
    public string? PlanName => _account?.Tenant.Plan?.NameIn(Locale);

    /// <summary>Where the files live.</summary>
    public Uri Drive => _settings.Drive;

    /// <summary>Where sign-in and the profile live.</summary>
    public Uri Issuer => _settings.Issuer;
    public long? TrashRetentionSeconds
        => _account?.Trash?.RetentionSeconds is { } seconds and > 0 ? seconds : null;

    public DateTimeOffset? GraceDownloadUntil => _suspension.Window?.DownloadUntil;
    public DateTimeOffset? GraceDeleteAt => _suspension.Window?.DeleteAt;
    public bool DownloadsSuspended => _suspension.Suspended;
    public bool DownloadsRefused => _suspension.Closed;
    internal DownloadSuspension Suspension => _suspension;

    public string DeviceName => _settings.DeviceName;

    public DateTimeOffset? LastSyncedAt => _synced.At;
    public long LatestActivity => Interlocked.Read(ref _latestActivity);
    public ClientSettings Preferences => _preferences;
    public string Locale => _preferences.Locale(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);

    /// <summary>The backup orchestrator, once signed in; null before and after a session.</summary>
    public IBackupService? Backups => _backups;

    /// <summary>The current access token, fresh through refresh, null signed out.</summary>
    public async ValueTask<string?> AccessTokenAsync(CancellationToken cancellationToken = default)
    {
        var session = _session;
        if (session is null) return null;
        try
        {
            return await session.Tokens.GetAccessTokenAsync(cancellationToken).ConfigureAwait(false);
        }
        catch (Exception caught) when (caught is HttpRequestException or InvalidOperationException or SignedOutException)
        {
            return null;
        }
    }

    /// <summary>What the index has parked for review; defensive by contract.</summary>
    public IReadOnlyList<IndexedEntry> Problems() =>
        Safely(() =>
        {
            var index = _index;
            return index is null
                ? new List<IndexedEntry>()
                : index.Problems().Select((problem, _) => problem.Entry).ToList();
        }) ?? new List<IndexedEntry>();

    /// <summary>The account's own history, at most the limit; defensive by contract.</summary>
    public IReadOnlyList<ActivityRecord> Activity(int limit) =>
        Safely(() => _index?.Activity(limit)
            ?? Array.Empty<ActivityRecord>()) ?? Array.Empty<ActivityRecord>();

    /// <summary>Sync pauses until the given moment, then resumes on its own.</summary>
    public void PauseUntil(DateTimeOffset until)
    {
        _resumedWithoutIndex = false;
        _pausedUntil = until;
        Keep("paused_until", until);
        Arm(until);
        Refresh();
    }

    /// <summary>Sync resumes now, rather than at the lapse the other call set.</summary>
    public void ResumeNow()
    {
        _pausedUntil = null;
        // Records that sync resumed while no index was open.
        if (_index is null) _resumedWithoutIndex = true;
        Keep("paused_until", null);
        // Drops the pending timer, so Lapsed does not run again for a pause that no longer exists.
        Interlocked.Exchange(ref _pauseTimer, null)?.Dispose();
        Wake();
        Refresh();
    }

    /// <summary>Wakes once the pause lapses.</summary>
    private void Arm(DateTimeOffset until)
    {
        // The wait is clamped to between zero and two days. Lapsed re-arms while the pause still
        // holds, so longer pauses are reached by chaining timers. For example, a five-day pause
        // fires at two, four and five days plus the margin.
        var wait = until - _now() + LapseMargin;
        if (wait < TimeSpan.Zero) wait = TimeSpan.Zero;
        if (wait > TimeSpan.FromDays(2)) wait = TimeSpan.FromDays(2);
        var timer = new Timer(_ => Guarded(Lapsed), null, wait, Timeout.InfiniteTimeSpan);
        Interlocked.Exchange(ref _pauseTimer, timer)?.Dispose();
    }

    private void Lapsed()
    {
        if (_disposed) return;
        // A timer can fire before the pause lapses on the injected clock. In that case it only
        // re-arms and leaves the pause in place.
        if (_pausedUntil is { } until && Paused)
        {
            Arm(until);
            return;
        }
        Keep("paused_until", null);
        Wake();
        Refresh();
    }

    private void Wake()
    {
        _worker?.Nudge();
        Safely(() =>
        {
            _backups?.Nudge();
            return true;
        });
    }

    public Task StartAsync(CancellationToken cancellationToken = default) =>
        Start(null, false, cancellationToken);

    /// <remarks>
    /// <c>byUser</c> passes over the remembered ending, where an unattended
    /// start honours it.
    /// </remarks>
    private Task Start(int? retry, bool byUser, CancellationToken cancellationToken)
    {
        CancellationTokenSource? run = null, previous = null;
        lock (_gate)
        {
            // A retry carries the epoch it was scheduled under. Once the epoch has moved on, or a
            // sign-out is underway, that retry is stale and does nothing.
            if (_disposed || (retry is { } stamped && (stamped != Volatile.Read(ref _retryEpoch) || _signingOut)))
            {
                return Task.CompletedTask;
            }
            if (Stage is SyncStage.Connecting or SyncStage.Starting or SyncStage.Running)
            {
                // An answer already on its way: a second start's connection
                // would race the first's.
                return _starting ?? Task.CompletedTask;
            }
            if (_firstRun.HoldsStart) return Task.CompletedTask;
            // A remembered ending is not reopened by a wake-up — only a start
            // the user asked for proceeds past it.
            // Only a start the user did not ask for honours the remembered ending. A server ending
            // stops with session_ended. A user ending simply shows signed out.
            if (!byUser && _memory.Read() is { } remembered)
            {
                Honour(remembered);
            }
            else
            {
                Stage = SyncStage.Connecting;
                _signingOut = false;
                _serverEnded = false;
                _endRemembered = false;
                _refusedSince = 0;
                // Linked to both the caller's token and _life, so disposal cancels the run even
                // when the caller never does.
                run = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _life.Token);
                previous = Interlocked.Exchange(ref _run, run);
            }
        }
        if (run is null)
        {
            Refresh();
            return Task.CompletedTask;
        }
        // The previous source is disposed outside the gate, after the new one is already published
        // in _run.
        previous?.Dispose();
        // The old run's retry, work and session are torn down before the new run begins, so two
        // runs never share a session.
        CancelRetry();
        StopWork();
        CloseSession(true);
        // Trouble is cleared only when a run actually starts. A remembered ending keeps its
        // session_ended.
        Trouble = null;
        _refusal = null;
        _starting = RunAsync(run.Token);
        return _starting;
    }

    public void SignIn() => SignInAsync();

    /// <remarks>
    /// Abandons a wait for the browser that is still open, bounded by a few
    /// seconds, before starting again.
    /// </remarks>
    public async Task SignInAsync()
    {
        if (_disposed) return;
        _memory.Forget();
        // Abandoning a wait already running: Start bails while a start is underway,
        // which would leave this request doing nothing.
        if (_awaitingBrowser && _starting is { IsCompleted: false } open)
        {
            // Marks the current run as replaced before cancelling it, so its cancellation handler
            // reports SignedOut and remembers no ending.
            lock (_gate) _replaced = RunToken();
            CancelRun();
            // The wait is capped at five seconds and proceeds either way. If the old start is
            // still in a busy stage by then, Start hands back that start's task instead of
            // beginning anew.
            await Task.WhenAny(open, Task.Delay(TimeSpan.FromSeconds(5))).ConfigureAwait(false);
        }
        await Start(null, true, _life.Token).ConfigureAwait(false);
    }

    /// <summary>Abandons a wait for the browser without forgetting anything, so signing in again waits again.</summary>
    public void CancelSignIn()
    {
        if (_disposed || !_awaitingBrowser) return;
        // Marks the current run as called off, so its cancellation handler remembers a user
        // ending. An unattended start then stays signed out, while SignInAsync forgets the ending
        // and waits again.
        lock (_gate) _calledOff = RunToken();
        CancelRun();
    }

    private CancellationToken RunToken()
    {
        // _run can be disposed by a concurrent start. The default token then matches no run's
        // token, so nothing is marked.
        try { return _run?.Token ?? default; }
        catch (ObjectDisposedException) { return default; }
    }

    private void CancelRun()
    {
        try { _run?.Cancel(); } catch (ObjectDisposedException) { }
    }

    public Task SignOutAsync() => SignOutAsync(false);

    /// <summary>With <paramref name="erase"/>, also erases the local copy, so the next account starts from nothing.</summary>
    public Task SignOutAsync(bool erase) => _disposed
        ? Task.CompletedTask
        : Task.Run(() => SignOutCoreAsync(erase));

    /// <summary>Signs out and signs in again, asking for credentials.</summary>
    public async Task SwitchAccountAsync()
    {
        await SignOutAsync().ConfigureAwait(false);
        // Set after the sign-out completes and read when the session opens, where it asks for a
        // login prompt. Opened clears it once a session exists.
        _askCredentials = true;
        SignIn();
    }

    private async Task RunAsync(CancellationToken cancellationToken)
    {
        var signingIn = true;
        _registeredHere = false;
        try
        {
            Refresh();
            OtherInstalled = _settings.FindOtherFamily?.Invoke();
            if (OtherInstalled is { } rival)
            {
                throw new OtherFamilyException(rival);
            }
            // Taken before the session is opened and passed along with the account it produced.
            var accountSentAt = _now();
            _session = await OpenSessionAsync(cancellationToken).ConfigureAwait(false);
            signingIn = false;
            _tenant = _session.Account.Tenant.Id;
            _account = _session.Account;
            // Written with Interlocked so readers see the whole 64-bit tick count.
            Interlocked.Exchange(ref _accountReadAt, _now().UtcTicks);
            ReadProfileAsync(_session, cancellationToken);
            if (ApplyAccount(_account, accountSentAt) is PauseReason.AccountSuspended)
            {
                throw new AccountStateException("account_restricted", "the account is suspended");
            }
            Root = await _firstRun.RootAsync(cancellationToken).ConfigureAwait(false);
            var platform = _settings.CloudFiles
                && BrareRio.Linux.Engine.CloudFiles.SyncRootRegistration.IsAvailable();
            // The claim comes before the folder is ever used as the account's root:
            // another account's tree must never reach the worker.
            if (!TakeRoot(_tenant, platform))
            {
                Trouble = "other_account";
                Stage = SyncStage.Stopped;
                CloseSession(false);
                Refresh();
                return;
            }
            var fresh = MakeRoot();
            _index = OpenIndex(Path.Combine(StateFolder(_tenant), "index.db"));
            Recall(_index);
            // A freshly made root holds nothing that the index still remembers.
            if (fresh)
            {
                ForgetVanished();
            }
            Stage = SyncStage.Starting;
            Refresh();
            if (platform)
            {
                var outcome = await BrareRio.Linux.Engine.CloudFiles.SyncRootRegistration
                    .RegisterAsync(_tenant, Root, "Miritia Drive", Environment.ProcessPath + ",0")
                    .ConfigureAwait(false);
                // Only a registration made by this run counts as registered here. An existing one
                // does not.
                _registeredHere = outcome == BrareRio.Linux.Engine.CloudFiles.SyncRootRegistration.Outcome.Created;
                Journal.Note("racine", outcome.ToString());
                if (outcome == BrareRio.Linux.Engine.CloudFiles.SyncRootRegistration.Outcome.Taken)
                {
                    // The folder is registered to another installation. Going on would sync into
                    // its tree.
                    throw new SyncRootTakenException("the account's root is another installation's");
                }
                // Fresh registration: left-over rows belong to a set that no
                // longer exists here.
                if (outcome == BrareRio.Linux.Engine.CloudFiles.SyncRootRegistration.Outcome.Created)
                {
                    ForgetVanished();
                    _reclaimNeeded = true;
                }
            }
            await FillOrResyncAsync(_session, _index, cancellationToken).ConfigureAwait(false);
            Refresh();
            if (platform)
            {
                Connect();
                Loosen(_index, _placeholders);
                // Laid out only after Connect.
                new TreeWriter(_index, new PlaceholdersNative(Root)).Lay(cancellationToken);
                StartReclaim(cancellationToken);
            }
            else
            {
                ChangeApplier.TakeLoose(_index);
                if (_settings.CloudFiles)
                {
                    _work ??= new PendingWork(_index);
                    _confined = new FullCopy.ConfinedRoot(Root);
                    _copy = new FullCopy.CopyLayer(_confined, _work, new FullCopy.CopySelection(_index));
                    new TreeWriter(_index, _copy).Lay(cancellationToken);
                    _copy.RecordFolderIdentities();
                }
                else
                {
                    // Without cloud files the session stays open, but no local tree is laid out.
                    Trouble = "unpackaged";
                }
            }
            _conditions = new SystemConditions();
            _conditions.Changed += (_, _) =>
            {
                Guarded(() =>
                {
                    // Only a return to the network triggers NetworkBack. Waking, the feed and
                    // refresh happen on every change.
                    if (!SystemConditions.Read().Offline)
                    {
                        NetworkBack();
                    }
                    Wake();
                    WakeFeed();
                    Refresh();
                });
            };
            StartWork();
            StartBackups();
            StartBadges();
            // A start that got this far resets the retry count, so later failures begin their
            // backoff from zero.
            Interlocked.Exchange(ref _retries, 0);
            bool ended;
            // _serverEnded is read under the same gate that sets Running, so an ending that
            // arrives during the start cannot be missed. The remembered ending is cleared only on
            // a start that reached Running while not signing out.
            lock (_gate)
            {
                ended = _serverEnded;
                if (!ended)
                {
                    Stage = SyncStage.Running;
                    if (!_signingOut) _memory.Forget();
                }
            }
            if (ended)
            {
                // Thrown so the general handler below tears the session down and reports
                // session_ended.
                throw new SignedOutException("the sign-in ended during the start");
            }
            Refresh();
        }
        catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
        {
            bool calledOff, replaced;
            lock (_gate)
            {
                // These tokens are compared to tell why the run was cancelled. A matching
                // _calledOff means the user abandoned the browser wait. A matching _replaced means
                // a new sign-in took over. Neither matches a disposal through _life.
                calledOff = _calledOff == cancellationToken;
                replaced = _replaced == cancellationToken;
            }
            if (calledOff) _memory.Remember(SignedOutBy.User);
            // An abandoned or replaced sign-in reads as signed out. Any other cancellation, such
            // as disposal, reads as stopped.
            Stage = _signingOut || calledOff || replaced
                ? SyncStage.SignedOut
                : SyncStage.Stopped;
            _awaitingBrowser = false;
            Refresh();
        }
        catch (Exception caught)
        {
            Journal.Note("démarrage", caught.GetType().Name);
            // Order matters here. A server ending outranks everything. An
            // InvalidOperationException before the session opened is a sign-in failure. Anything
            // else is named after its type.
            Trouble = _serverEnded ? "session_ended"
                : signingIn && caught is InvalidOperationException ? "sign_in_failed"
                : Name(caught);
            Retreat();
            StopWork();
            StopHoldTimer();
            CloseSession(false);
            _awaitingBrowser = false;
            Stage = SyncStage.Stopped;
            Refresh();
            // Only troubles that Troubles marks as self-retrying schedule another attempt. The
            // rest wait for the user.
            if (Troubles.RetriesByItself(Trouble))
            {
                RetryLater();
            }
        }
    }

    /// <summary>Where the token file sits.</summary>
    private string SignInFolder => _settings.SignInFolder
        ?? SignInPlace.Folder(_settings.StateFolder
            ?? Installation.Current.UnpackagedSignInFolder);

    private string TokenPath => Path.Combine(SignInFolder, "sign-in.dat");

    internal void BrowserWaiting(bool waiting)
    {
        _awaitingBrowser = waiting;
        Refresh();
    }

    private async Task<Session> OpenSessionAsync(CancellationToken cancellationToken)
    {
        if (_settings.Sessions is { } injection)
        {
            var injected = await injection.OpenAsync(cancellationToken).ConfigureAwait(false);
            var opened = Opened(injected);
            // An injected session is watched for its ending just like one opened here.
            opened.Tokens.Ended += OnSignInEnded;
            return opened;
        }
        cancellationToken.ThrowIfCancellationRequested();
        // No overall timeout on this client: the token waits on users.
        var discovery = ClientHttp.Create(timeout: null);
        _discovery = discovery;
        var endpoints = await OidcClient.DiscoverAsync(discovery, _settings.Issuer, cancellationToken)
            .ConfigureAwait(false);
        var oidc = new OidcClient(discovery, endpoints, "brarerio-sync");
        var store = new ProtectedTokenFile(TokenPath);
        // Each legacy store's credentials are moved into the token file before the session reads
        // from it.
        foreach (var legacy in Session.LegacyCredentialTargets)
        {
            await SignInPlace.MoveAsync(new WindowsCredentialStore(legacy), store, cancellationToken)
                .ConfigureAwait(false);
        }
        var session = await Session.OpenAsync(
                oidc,
                endpoints,
                _settings.Drive,
                _settings.DeviceName,
                store,
                new SessionWatch(OnSignInEnded, BrowserWaiting),
                _askCredentials ? "login" : null,
                cancellationToken)
            .ConfigureAwait(false);
        return Opened(session);
    }

    private Session Opened(Session session)
    {
        _askCredentials = false;
        return session;
    }

}
