using Microsoft.Data.Sqlite;

namespace BrareRio.Core.Index;

/// <summary>
/// The durable outbox over the index's <c>operations</c> table: what this machine still has to
/// carry out, handed out oldest first once due, with back-off after failures.
/// </summary>
/// <param name="now">The clock; the system clock when null.</param>
/// <param name="resume">
/// When true, operations postponed by an earlier run come due at once: the refusal they waited
/// on is asked again. A reader that only looks passes false and leaves the queue as it is.
/// </param>
public sealed class PendingWork
{
    /// <summary>Failures after which an operation is given up, unless they are network failures.</summary>
    public const int MaxAttempts = 8;

    private const string Columns = "id, entry_id, op, payload, attempts, next_try_at, last_error, upload_id";

    private readonly LocalIndex _index;
    private readonly Func<DateTimeOffset> _now;

    public PendingWork(LocalIndex index, Func<DateTimeOffset>? now = null, bool resume = true)
    {
        ArgumentNullException.ThrowIfNull(index);
        _index = index;
        _now = now ?? (() => DateTimeOffset.UtcNow);
        if (resume)
        {
            _index.Run("UPDATE operations SET next_try_at = $n WHERE postponed = 1 AND given_up = 0 AND next_try_at > $n",
                ("$n", Now()));
        }
    }

    /// <summary>Kinds not handed out for now (what the account does not allow).</summary>
    public IReadOnlySet<OperationKind> Withheld { get; set; } = new HashSet<OperationKind>();

    /// <summary>
    /// Queues an operation, due now. An operation of the same kind already queued for the entry
    /// takes the new payload instead; without an entry, the same payload is queued once.
    /// </summary>
    public void Enqueue(OperationKind kind, Guid? entryId, string? payload = null)
    {
        payload ??= "{}";
        using var transaction = _index.Begin();
        var known = entryId is { } id
            ? _index.Scalar("SELECT id FROM operations WHERE entry_id = $e AND op = $o LIMIT 1", ("$e", id), ("$o", kind))
            : _index.Scalar("SELECT id FROM operations WHERE entry_id IS NULL AND op = $o AND payload = $p LIMIT 1",
                ("$o", kind), ("$p", payload));
        if (known is long existing)
        {
            _index.Run("UPDATE operations SET payload = $p WHERE id = $i", ("$p", payload), ("$i", existing));
        }
        else
        {
            _index.Run("INSERT INTO operations (entry_id, op, payload, next_try_at) VALUES ($e, $o, $p, $n)",
                ("$e", entryId), ("$o", kind), ("$p", payload), ("$n", Now()));
        }

        transaction.Commit();
    }

    /// <summary>Up to <paramref name="batch"/> due operations, oldest first, withheld kinds left out.</summary>
    public IReadOnlyList<Operation> Ready(int batch)
    {
        var (withheld, kinds) = Kinds(Withheld);
        return Select($"given_up = 0 AND next_try_at <= $n AND op NOT IN ({withheld}) ORDER BY id LIMIT $l",
            [.. kinds, ("$n", Now()), ("$l", batch)]);
    }

    /// <summary>Removes a carried-out operation; a refusal it waited on no longer marks its entry.</summary>
    public void Complete(long operationId)
    {
        using var transaction = _index.Begin();
        _index.Run("UPDATE entries SET sync_state = 'synced', error_code = NULL WHERE sync_state IN"
                 + " ('access_refused', 'quota_refused') AND entry_id = (SELECT entry_id FROM operations WHERE id = $i)",
            ("$i", operationId));
        _index.Run("DELETE FROM operations WHERE id = $i", ("$i", operationId));
        transaction.Commit();
    }

    /// <summary>
    /// Counts a failure. Network failures wait and come back however often they fail; others wait
    /// longer each time (a failure that is not definitive goes again at once) and are given up
    /// after <see cref="MaxAttempts"/>. The entry is marked retrying, or failed, with the code.
    /// </summary>
    public FailureOutcome Fail(Operation operation, string code, bool definitive, bool network)
    {
        ArgumentNullException.ThrowIfNull(operation);
        int attempts = operation.Attempts + 1;
        bool givenUp = !network && attempts >= MaxAttempts;
        var wait = network ? Backoff(attempts, TimeSpan.FromSeconds(15), TimeSpan.FromMinutes(5))
            : definitive ? Backoff(attempts, TimeSpan.FromSeconds(30), TimeSpan.FromHours(1))
            : TimeSpan.Zero;
        using var transaction = _index.Begin();
        _index.Run("UPDATE operations SET attempts = $a, last_error = $c, next_try_at = $n, postponed = 0,"
                 + " given_up = $g WHERE id = $i",
            ("$a", attempts), ("$c", code), ("$n", Now(wait)), ("$g", givenUp), ("$i", operation.Id));
        if (operation.EntryId is { } id)
        {
            _index.SetSyncState(id, givenUp ? SyncState.Failed : SyncState.Retrying, code);
        }

        transaction.Commit();
        return givenUp ? FailureOutcome.GivenUp : FailureOutcome.Retry;
    }

    /// <summary>
    /// Puts an operation off for <paramref name="wait"/> without counting a failure. An account
    /// that is full or restricted marks the entry as refused.
    /// </summary>
    public void Postpone(Operation operation, string code, TimeSpan wait)
    {
        ArgumentNullException.ThrowIfNull(operation);
        using var transaction = _index.Begin();
        _index.Run("UPDATE operations SET last_error = $c, next_try_at = $n, postponed = 1 WHERE id = $i",
            ("$c", code), ("$n", Now(wait)), ("$i", operation.Id));
        SyncState? refused = code switch
        {
            "quota_exceeded" => SyncState.QuotaRefused,
            "account_restricted" => SyncState.AccessRefused,
            _ => null,
        };
        if (operation.EntryId is { } id && refused is { } state)
        {
            _index.SetSyncState(id, state, code);
        }

        transaction.Commit();
    }

    /// <summary>The code an entry's postponed operation waits on, if it has one.</summary>
    public string? Postponed(Guid entryId) => _index.Scalar(
        "SELECT last_error FROM operations WHERE entry_id = $e AND postponed = 1 AND given_up = 0 ORDER BY id LIMIT 1",
        ("$e", entryId)) as string;

    /// <summary>Keeps the upload session an operation started, so a retry resumes it.</summary>
    public void SetUploadId(long operationId, Guid uploadId) =>
        _index.Run("UPDATE operations SET upload_id = $u WHERE id = $i", ("$u", uploadId), ("$i", operationId));

    /// <summary>Drops every operation queued for the entry.</summary>
    public void Cancel(Guid entryId) => _index.Run("DELETE FROM operations WHERE entry_id = $e", ("$e", entryId));

    /// <summary>Whether anything is queued for the entry, given up or not.</summary>
    public bool Holds(Guid entryId) =>
        _index.Scalar("SELECT 1 FROM operations WHERE entry_id = $e LIMIT 1", ("$e", entryId)) is not null;

    /// <summary>Whether an operation of the entry has failed.</summary>
    public bool Failing(Guid entryId) => _index.Scalar(
        "SELECT 1 FROM operations WHERE entry_id = $e AND (attempts > 0 OR given_up = 1) LIMIT 1",
        ("$e", entryId)) is not null;

    /// <summary>Operations not given up.</summary>
    public int Count() => (int)(long)_index.Scalar("SELECT count(*) FROM operations WHERE given_up = 0")!;

    /// <summary>When the next operation that may be handed out comes due.</summary>
    public DateTimeOffset? NextDue()
    {
        var (withheld, kinds) = Kinds(Withheld);
        return _index.Scalar($"SELECT min(next_try_at) FROM operations WHERE given_up = 0 AND op NOT IN ({withheld})",
            kinds) is long due ? DateTimeOffset.FromUnixTimeMilliseconds(due) : null;
    }

    /// <summary>Operations given up, oldest first.</summary>
    public IReadOnlyList<Operation> Stuck(int limit) => Select("given_up = 1 ORDER BY id LIMIT $l", ("$l", limit));

    /// <summary>Operations postponed on <paramref name="code"/>, oldest first.</summary>
    public IReadOnlyList<Operation> Waiting(string code, int limit) => Select(
        "given_up = 0 AND postponed = 1 AND last_error = $c ORDER BY id LIMIT $l", ("$c", code), ("$l", limit));

    /// <summary>Makes every operation of the entry due now, given up ones included, with a fresh count.</summary>
    public int RetryNow(Guid entryId) => Again("entry_id = $v", entryId);

    public int RetryOperation(long operationId) => Again("id = $v", operationId);

    /// <summary>Postponed operations waiting on one of <paramref name="codes"/> come due now.</summary>
    public int BringForward(IReadOnlyCollection<string> codes) => Due("postponed = 1", codes);

    /// <summary>Operations that failed with one of <paramref name="codes"/> come due now.</summary>
    public int Expedite(IReadOnlyCollection<string> codes) => Due("postponed = 0", codes);

    private int Due(string which, IReadOnlyCollection<string> codes)
    {
        ArgumentNullException.ThrowIfNull(codes);
        var named = codes.Select((code, i) => ($"$c{i}", (object?)code)).ToArray();
        if (named.Length == 0)
        {
            return 0;
        }

        return _index.Run($"UPDATE operations SET next_try_at = $n WHERE {which} AND given_up = 0 AND next_try_at > $n"
                        + $" AND last_error IN ({string.Join(", ", named.Select(c => c.Item1))})",
            [.. named, ("$n", Now())]);
    }

    private int Again(string which, object value) => _index.Run(
        $"UPDATE operations SET given_up = 0, attempts = 0, postponed = 0, next_try_at = $n WHERE {which}",
        ("$n", Now()), ("$v", value));

    private List<Operation> Select(string condition, params (string Name, object? Value)[] values) =>
        _index.Query($"SELECT {Columns} FROM operations WHERE {condition}", Read, values);

    private static Operation Read(SqliteDataReader r) => new()
    {
        Id = r.GetInt64(0),
        EntryId = r.IsDBNull(1) ? null : LocalIndex.Id(r, 1),
        Kind = LocalIndex.Parse<OperationKind>(r.GetString(2)),
        Payload = r.GetString(3),
        Attempts = r.GetInt32(4),
        NextTryAt = DateTimeOffset.FromUnixTimeMilliseconds(r.GetInt64(5)),
        LastError = LocalIndex.Text(r, 6),
        UploadId = r.IsDBNull(7) ? null : LocalIndex.Id(r, 7),
    };

    /// <summary>An IN list over the kinds, one parameter each; never empty, so no kind matches "".</summary>
    private static (string List, (string Name, object? Value)[] Values) Kinds(IReadOnlySet<OperationKind> kinds)
    {
        var named = kinds.Select((kind, i) => ($"$k{i}", (object?)kind)).Append(("$k", "")).ToArray();
        return (string.Join(", ", named.Select(k => k.Item1)), named);
    }

    private static TimeSpan Backoff(int attempts, TimeSpan first, TimeSpan most) =>
        TimeSpan.FromTicks(Math.Min(most.Ticks, first.Ticks << Math.Min(attempts - 1, 20)));

    private long Now(TimeSpan wait = default) => (_now() + wait).ToUnixTimeMilliseconds();
}
