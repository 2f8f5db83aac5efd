/*
 * Stores one account's sync index in a SQLite file. It holds entries with their remote, synced and
 * local sides, a key/value state table with the change cursor, an operations outbox and an
 * activity log. Every command runs under one monitor over a single connection. Begin holds that
 * monitor until its IndexTransaction is disposed, so other threads wait while a transaction is
 * open, and nested Begin calls on the holding thread join it. Values go in through Value and come
 * out through Id, Text, Moment and Parse, which keeps one stored form for ids, enums and times.
 * Remote paths are derived from parent chains, joined with backslashes.
 */
using System.Globalization;
using System.Text.Json;
using BrareRio.Core.Api;
using Microsoft.Data.Sqlite;

namespace BrareRio.Core.Index;

/// <summary>
/// The local SQLite index of one account: the entries, a key/value state table, the durable
/// outbox (<c>operations</c>) and the activity log. One connection, used under one lock; ids are
/// stored as 16-byte big-endian blobs.
/// </summary>
public sealed class LocalIndex : IDisposable
{
    /// <summary>
    /// The column order here must match the $0 to $20 parameters in Put and the ordinals read by
    /// Entry. Adding a column means changing all three together.
    /// </summary>
    private const string Columns =
        "entry_id, parent_id, name, kind, size, revision, remote_mtime, version_id, content_hash, remote_path,"
      + " remote_state, share_link, synced_revision, synced_hash, synced_path, local_file_id, local_mtime,"
      + " local_size, pin_state, sync_state, error_code";

    /// <summary>
    /// Every statement uses IF NOT EXISTS, so running the schema on each Open leaves an existing
    /// file and its rows as they are.
    /// </summary>
    private const string Schema = """
        CREATE TABLE IF NOT EXISTS entries (
            entry_id BLOB PRIMARY KEY, parent_id BLOB, name TEXT NOT NULL, kind TEXT NOT NULL,
            size INTEGER NOT NULL, revision INTEGER NOT NULL, remote_mtime TEXT NOT NULL, version_id BLOB,
            content_hash TEXT, remote_path TEXT, remote_state TEXT NOT NULL, share_link TEXT,
            synced_revision INTEGER, synced_hash TEXT, synced_path TEXT, local_file_id TEXT, local_mtime TEXT,
            local_size INTEGER, pin_state TEXT NOT NULL, sync_state TEXT NOT NULL, error_code TEXT);
        CREATE INDEX IF NOT EXISTS entries_parent ON entries(parent_id);
        CREATE INDEX IF NOT EXISTS entries_synced ON entries(synced_path);
        CREATE INDEX IF NOT EXISTS entries_remote ON entries(remote_path);
        CREATE INDEX IF NOT EXISTS entries_file ON entries(local_file_id);
        CREATE TABLE IF NOT EXISTS state (key TEXT PRIMARY KEY, value TEXT NOT NULL);
        CREATE TABLE IF NOT EXISTS operations (
            id INTEGER PRIMARY KEY AUTOINCREMENT, entry_id BLOB, op TEXT NOT NULL, payload TEXT NOT NULL,
            attempts INTEGER NOT NULL DEFAULT 0, next_try_at INTEGER NOT NULL, last_error TEXT, upload_id BLOB,
            postponed INTEGER NOT NULL DEFAULT 0, given_up INTEGER NOT NULL DEFAULT 0);
        CREATE INDEX IF NOT EXISTS operations_entry ON operations(entry_id);
        CREATE TABLE IF NOT EXISTS activity (
            id INTEGER PRIMARY KEY AUTOINCREMENT, at TEXT NOT NULL, direction TEXT NOT NULL, kind TEXT NOT NULL,
            entry_id BLOB, name TEXT NOT NULL, path TEXT NOT NULL, size INTEGER, succeeded INTEGER NOT NULL, code TEXT);
        """;

    /// <summary>Deeper parent chains than this are taken for cycles and get no path.</summary>
    private const int Depth = 512;

    /// <summary>
    /// A single connection shared by every call. All access to it goes through _lock.
    /// </summary>
    private readonly SqliteConnection _connection;
    /// <summary>
    /// A reentrant monitor guarding the connection and _transaction. Run, Scalar and Query take it
    /// again, which works from a thread that already holds it through Begin or Enter.
    /// </summary>
    private readonly object _lock = new();
    /// <summary>
    /// The open transaction, if any. NewCommand attaches it to every command, which
    /// Microsoft.Data.Sqlite expects while a transaction is pending on the connection.
    /// </summary>
    private SqliteTransaction? _transaction;

    private LocalIndex(SqliteConnection connection) => _connection = connection;

    /// <summary>Opens, or creates, the index file at <paramref name="path"/>.</summary>
    public static LocalIndex Open(string path)
    {
        // With pooling off, disposing the connection closes the file itself.
        var connection = new SqliteConnection(new SqliteConnectionStringBuilder
        {
            DataSource = path, Mode = SqliteOpenMode.ReadWriteCreate, Pooling = false,
        }.ToString());
        try
        {
            connection.Open();
            var index = new LocalIndex(connection);
            // WAL lets readers run beside a writer, and synchronous NORMAL syncs less often in
            // that mode.
            index.Run("PRAGMA journal_mode = WAL; PRAGMA synchronous = NORMAL;");
            index.Run(Schema);
            return index;
        }
        catch
        {
            // A failure while opening or laying down the schema disposes the connection before
            // rethrowing, so the file is not left held.
            connection.Dispose();
            throw;
        }
    }

    /// <summary>The wire spelling of an activity kind, as in "folder_made".</summary>
    public static string Text(ActivityKind kind) => Snake(kind);

    /// <summary>Where the change feed goes on from; null walks the drive from the start.</summary>
    public string? Cursor
    {
        // Kept in the state table under "cursor". Setting null deletes the row, which makes the
        // next read null.
        get => GetState("cursor");
        set => SetState("cursor", value);
    }

    public void Dispose()
    {
        // Disposing under the lock waits for a command or transaction running on another thread.
        // An open transaction is disposed before the connection.
        lock (_lock)
        {
            _transaction?.Dispose();
            _transaction = null;
            _connection.Dispose();
        }
    }

    /// <summary>Opens a transaction; every call on this thread joins it until it is disposed.</summary>
    public IndexTransaction Begin()
    {
        // The monitor is taken before _transaction is checked, and only Ended releases it, when
        // the returned handle is disposed. Another thread's Begin blocks here for the whole
        // transaction.
        Monitor.Enter(_lock);
        if (_transaction is not null)
        {
            // A nested handle carries no transaction. Its Commit does nothing and its disposal
            // only releases its own monitor entry, so the outer transaction decides the outcome.
            return new IndexTransaction(this, null);
        }

        try
        {
            _transaction = _connection.BeginTransaction();
            return new IndexTransaction(this, _transaction);
        }
        catch
        {
            // No handle exists yet to release the entry taken above, so it is released here before
            // rethrowing.
            Monitor.Exit(_lock);
            throw;
        }
    }

    /// <summary>
    /// Runs once per handle. The outermost handle disposes the transaction, which rolls it back if
    /// uncommitted, and clears the slot. Every handle exits the monitor once, balancing its Begin.
    /// </summary>
    internal void Ended(SqliteTransaction? transaction)
    {
        if (transaction is not null)
        {
            transaction.Dispose();
            _transaction = null;
        }

        Monitor.Exit(_lock);
    }

    /// <summary>Holds the index for raw commands until disposed.</summary>
    public IDisposable Enter()
    {
        // For callers that build commands through NewCommand themselves. The Guard releases the
        // monitor once, however often it is disposed.
        Monitor.Enter(_lock);
        return new Guard(_lock);
    }

    /// <summary>A command on the index's connection, inside the open transaction if any.</summary>
    public SqliteCommand NewCommand(string sql)
    {
        // Takes no lock of its own, so the caller holds Enter or Begin while building and running
        // the command, and disposes it.
        var command = _connection.CreateCommand();
        command.CommandText = sql;
        command.Transaction = _transaction;
        return command;
    }

    /// <summary>
    /// A missing key gives null.
    /// </summary>
    public string? GetState(string key) =>
        Scalar("SELECT value FROM state WHERE key = $k", ("$k", key)) as string;

    /// <summary>Null removes the key.</summary>
    public void SetState(string key, string? value)
    {
        if (value is null)
        {
            Run("DELETE FROM state WHERE key = $k", ("$k", key));
        }
        else
        {
            // The upsert keeps one row per key, and a later value for the same key replaces the
            // earlier one.
            Run("INSERT INTO state(key, value) VALUES ($k, $v) ON CONFLICT(key) DO UPDATE SET value = $v",
                ("$k", key), ("$v", value));
        }
    }

    /// <summary>
    /// One filters on a single column and takes the first row. synced_path, remote_path and
    /// local_file_id are not unique, so with duplicates any one of the matches may come back.
    /// </summary>
    public IndexedEntry? Find(Guid entryId) => One("entry_id = $v", entryId);

    public IndexedEntry? FindBySyncedPath(string path) => One("synced_path = $v", path);

    public IndexedEntry? FindByRemotePath(string path) => One("remote_path = $v", path);

    public IndexedEntry? FindByLocalFileId(string localFileId) => One("local_file_id = $v", localFileId);

    /// <summary>The entries directly under <paramref name="parentId"/>; null gives the top-level ones.</summary>
    public IReadOnlyList<IndexedEntry> Children(Guid? parentId) => parentId is { } id
        ? Where("parent_id = $v ORDER BY name", ("$v", id))
        : Where("parent_id IS NULL ORDER BY name");

    /// <summary>
    /// Every id, whatever its remote state.
    /// </summary>
    public IEnumerable<Guid> EntryIds() =>
        Query("SELECT entry_id FROM entries", r => Id(r, 0));

    /// <summary>The entries alive on the drive.</summary>
    public IEnumerable<IndexedEntry> Entries() => Where("remote_state = 'present'");

    /// <summary>The entries the drive no longer shows: trashed or purged.</summary>
    public IEnumerable<IndexedEntry> Hidden() => Where("remote_state <> 'present'");

    /// <summary>
    /// Includes trashed and purged entries that still carry a synced path.
    /// </summary>
    public IEnumerable<IndexedEntry> KnownToDisk() => Where("synced_path IS NOT NULL");

    /// <summary>Folders on disk with children alive on the drive and not yet laid on disk.</summary>
    public IEnumerable<IndexedEntry> AwaitingLay() => Where(
        "kind IN ('folder', 'root', 'backup_root') AND synced_path IS NOT NULL AND EXISTS (SELECT 1 FROM entries c"
      + " WHERE c.parent_id = e.entry_id AND c.remote_state = 'present' AND c.synced_path IS NULL)");

    /// <summary>Entries in any state but synced.</summary>
    public IEnumerable<IndexedEntry> Unsettled() => Where("sync_state <> 'synced'");

    /// <summary>Entries whose parent the index does not hold.</summary>
    public IReadOnlyList<IndexedEntry> StrayParents() => Where(
        "parent_id IS NOT NULL AND NOT EXISTS (SELECT 1 FROM entries p WHERE p.entry_id = e.parent_id)");

    /// <summary>
    /// Entries in access_refused, quota_refused, retrying or the queued states are not reported
    /// here.
    /// </summary>
    public IEnumerable<IndexProblem> Problems() =>
        Where("sync_state IN ('failed', 'error', 'conflict', 'relay_failed', 'unsyncable')").Select(e => new IndexProblem(e));

    /// <summary>
    /// One row of five counts. Pending counts outbox operations neither given up nor postponed, and
    /// Queued counts the postponed ones not given up. Missing counts live entries not on disk whose
    /// parent is, skipping relay_failed ones; top-level entries never count there. Failed counts
    /// failed, error and relay_failed entries, and Unsyncable counts unsyncable ones.
    /// </summary>
    public SyncTally Tally() => First("""
        SELECT (SELECT count(*) FROM operations WHERE given_up = 0 AND postponed = 0),
               (SELECT count(*) FROM entries c WHERE remote_state = 'present' AND synced_path IS NULL AND sync_state <> 'relay_failed'
                  AND EXISTS (SELECT 1 FROM entries p WHERE p.entry_id = c.parent_id AND p.synced_path IS NOT NULL)),
               (SELECT count(*) FROM entries WHERE sync_state IN ('failed', 'error', 'relay_failed')),
               (SELECT count(*) FROM entries WHERE sync_state = 'unsyncable'),
               (SELECT count(*) FROM operations WHERE given_up = 0 AND postponed = 1)
        """, r => new SyncTally
    {
        Pending = r.GetInt32(0), Missing = r.GetInt32(1), Failed = r.GetInt32(2),
        Unsyncable = r.GetInt32(3), Queued = r.GetInt32(4),
    })!;

    /// <summary>Stores the entry whole, replacing what was held for its id.</summary>
    public void Put(IndexedEntry entry)
    {
        ArgumentNullException.ThrowIfNull(entry);
        // INSERT OR REPLACE deletes the old row for the id and writes every column from the
        // record. Any field left at its default overwrites what was stored, so the caller passes
        // the whole entry.
        Run($"INSERT OR REPLACE INTO entries ({Columns}) VALUES ($0, $1, $2, $3, $4, $5, $6, $7, $8, $9, $10,"
          + " $11, $12, $13, $14, $15, $16, $17, $18, $19, $20)",
            ("$0", entry.EntryId), ("$1", entry.ParentId), ("$2", entry.Name), ("$3", entry.Kind),
            ("$4", entry.Size), ("$5", entry.Revision), ("$6", entry.RemoteMTime), ("$7", entry.VersionId),
            ("$8", entry.ContentHash), ("$9", entry.RemotePath), ("$10", entry.RemoteState),
            ("$11", entry.ShareLink), ("$12", entry.SyncedRevision), ("$13", entry.SyncedHash),
            ("$14", entry.SyncedPath), ("$15", entry.LocalFileId), ("$16", entry.LocalMTime),
            ("$17", entry.LocalSize), ("$18", entry.PinState), ("$19", entry.SyncState), ("$20", entry.ErrorCode));
    }

    /// <summary>
    /// Removes only this row. Its children keep their parent_id and then appear in StrayParents.
    /// </summary>
    public void Forget(Guid entryId) => Run("DELETE FROM entries WHERE entry_id = $v", ("$v", entryId));

    /// <summary>
    /// Marks the entry and everything beneath it gone from the drive, and returns them as they now
    /// stand; nothing when the index does not hold the entry.
    /// </summary>
    public IReadOnlyList<IndexedEntry> MarkRemoteGone(Guid entryId, RemoteState state)
    {
        // Holding a transaction keeps the walk and the updates together against other threads, and
        // commits them as one.
        using var transaction = Begin();
        // The walk returns the id itself first, then its descendants breadth-first. An id not in
        // the index gives an empty list, so nothing is updated and nothing is returned.
        var ids = Subtree(entryId);
        foreach (var id in ids)
        {
            Run("UPDATE entries SET remote_state = $s WHERE entry_id = $v", ("$s", state), ("$v", id));
        }

        // Read back after the updates, so each entry carries the new state. OfType drops any id
        // that is not found again.
        var gone = ids.Select(Find).OfType<IndexedEntry>().ToList();
        transaction.Commit();
        return gone;
    }

    /// <summary>Records that the disk holds <paramref name="revision"/> of the entry at <paramref name="path"/>.</summary>
    public void MarkSynced(Guid entryId, long revision, string? contentHash, string path, string? localFileId,
        DateTimeOffset? localMTime, long? localSize) => Run(
        "UPDATE entries SET synced_revision = $r, synced_hash = $h, synced_path = $p, local_file_id = $f,"
      + " local_mtime = $m, local_size = $s WHERE entry_id = $v",
        ("$r", revision), ("$h", contentHash), ("$p", path), ("$f", localFileId), ("$m", localMTime),
        ("$s", localSize), ("$v", entryId));

    /// <summary>Forgets the synced and local sides: the entry is no longer on disk.</summary>
    public void ClearSynced(Guid entryId) => Run(
        "UPDATE entries SET synced_revision = NULL, synced_hash = NULL, synced_path = NULL, local_file_id = NULL,"
      + " local_mtime = NULL, local_size = NULL WHERE entry_id = $v", ("$v", entryId));

    /// <summary>Moves every synced path at or under <paramref name="from"/> to <paramref name="to"/>.</summary>
    public void RebaseSynced(string from, string to) => Run(
        "UPDATE entries SET synced_path = $t || substr(synced_path, length($f) + 1)"
      + " WHERE synced_path = $f OR substr(synced_path, 1, length($f) + 1) = $f || '\\'",
        ("$f", from), ("$t", to));

    /// <summary>
    /// The error code is overwritten each time, so a call without one clears an earlier code.
    /// </summary>
    public void SetSyncState(Guid entryId, SyncState state, string? errorCode = null) => Run(
        "UPDATE entries SET sync_state = $s, error_code = $c WHERE entry_id = $v",
        ("$s", state), ("$c", errorCode), ("$v", entryId));

    public void SetPinState(Guid entryId, PinState state) =>
        Run("UPDATE entries SET pin_state = $s WHERE entry_id = $v", ("$s", state), ("$v", entryId));

    /// <summary>Derives the remote paths of these entries and of everything beneath them.</summary>
    public void RepairPaths(IEnumerable<Guid> entryIds)
    {
        ArgumentNullException.ThrowIfNull(entryIds);
        // Each given id gets the path of its full parent chain, and Below then walks its children
        // from depth 1 under that path. A chain that meets a missing row or runs past 512 links
        // gives null, and Below then also nulls the direct children.
        using var transaction = Begin();
        // Distinct keeps a repeated id from being walked twice, and ToList fixes the list before
        // any update runs.
        foreach (var id in entryIds.Distinct().ToList())
        {
            var path = PathOf(id);
            Run("UPDATE entries SET remote_path = $p WHERE entry_id = $v", ("$p", path), ("$v", id));
            // Query reads all child ids into a list before Below issues its own commands, so no
            // reader stays open while updates use the connection.
            foreach (var child in Query("SELECT entry_id FROM entries WHERE parent_id = $v", r => Id(r, 0), ("$v", id)))
            {
                Below(child, path, 1);
            }
        }

        transaction.Commit();
    }

    /// <summary>Derives every remote path from the top-level entries down.</summary>
    public void RepairAllPaths()
    {
        using var transaction = Begin();
        // Clearing first leaves null on every entry not reached from a top-level one, such as an
        // entry whose parent is missing or one caught in a parent cycle.
        Run("UPDATE entries SET remote_path = NULL");
        foreach (var top in Query("SELECT entry_id FROM entries WHERE parent_id IS NULL", r => Id(r, 0)))
        {
            // Depth 0 with no parent path is the case Below turns into the empty root path.
            Below(top, null);
        }

        transaction.Commit();
    }

    /// <summary>Stores an activity line and returns its id.</summary>
    public long Record(ActivityRecord line)
    {
        ArgumentNullException.ThrowIfNull(line);
        // RETURNING id gives the new row's id, a 64-bit integer, in the same statement.
        return (long)Scalar(
            "INSERT INTO activity (at, direction, kind, entry_id, name, path, size, succeeded, code)"
          + " VALUES ($a, $d, $k, $e, $n, $p, $s, $ok, $c) RETURNING id",
            ("$a", line.At), ("$d", line.Direction), ("$k", line.Kind), ("$e", line.EntryId), ("$n", line.Name),
            ("$p", line.Path), ("$s", line.Size), ("$ok", line.Succeeded), ("$c", line.Code))!;
    }

    /// <summary>The latest activity lines, newest first.</summary>
    public IReadOnlyList<ActivityRecord> Activity(int limit) => Query(
        "SELECT id, at, direction, kind, entry_id, name, path, size, succeeded, code FROM activity"
      + " ORDER BY id DESC LIMIT $l", r => new ActivityRecord
        {
            Id = r.GetInt64(0).ToString(CultureInfo.InvariantCulture),
            At = Moment(r, 1)!.Value,
            Direction = Parse<ActivityDirection>(r.GetString(2)),
            Kind = Parse<ActivityKind>(r.GetString(3)),
            EntryId = r.IsDBNull(4) ? null : Id(r, 4),
            Name = r.GetString(5),
            Path = r.GetString(6),
            Size = r.IsDBNull(7) ? null : r.GetInt64(7),
            Succeeded = r.GetInt64(8) != 0,
            Code = r.IsDBNull(9) ? null : r.GetString(9),
        }, ("$l", limit));

    /// <summary>The id of the latest activity line, 0 when there is none.</summary>
    public long LatestActivity() => (long)Scalar("SELECT coalesce(max(id), 0) FROM activity")!;

    /// <summary>
    /// Walks up from the id, collecting names until it meets a row with no parent, whose own name
    /// is left out as the root. The names are then reversed and joined with backslashes. For file b
    /// in folder a under the root, it collects b, then a, meets the root, and returns a\b; the root
    /// itself gives "". A missing row or more than 512 links gives null.
    /// </summary>
    private string? PathOf(Guid id)
    {
        var names = new List<string>();
        Guid? at = id;
        for (var depth = 0; depth < Depth; depth++)
        {
            var link = First("SELECT parent_id, name FROM entries WHERE entry_id = $v",
                r => (Parent: r.IsDBNull(0) ? (Guid?)null : Id(r, 0), Name: r.GetString(1)), ("$v", at!.Value));
            // First gives the default tuple when no row matches, so a null name marks a missing
            // row.
            if (link.Name is null)
            {
                return null;
            }

            if (link.Parent is null)
            {
                names.Reverse();
                return string.Join('\\', names);
            }

            names.Add(link.Name);
            at = link.Parent;
        }

        return null;
    }

    /// <summary>Sets the path of <paramref name="id"/> under a parent at <paramref name="parent"/> (null: top level), and on down.</summary>
    private void Below(Guid id, string? parent, int depth = 0)
    {
        // Depth 0 with no parent is a top-level entry and gets "". With a parent path and depth
        // under 512, the name is appended: "" with a gives a, and a with b gives a\b. Any other
        // case stores null and stops the descent: no parent path, depth 512 or a missing row.
        string? path = null;
        if (parent is null && depth == 0)
        {
            path = "";
        }
        else if (parent is not null && depth < Depth && Scalar("SELECT name FROM entries WHERE entry_id = $v", ("$v", id)) is string name)
        {
            path = parent.Length == 0 ? name : parent + '\\' + name;
        }

        Run("UPDATE entries SET remote_path = $p WHERE entry_id = $v", ("$p", path), ("$v", id));
        if (path is null)
        {
            return;
        }

        // Recursion stays under 512 levels, because a child at that depth gets null and is not
        // descended into.
        foreach (var child in Query("SELECT entry_id FROM entries WHERE parent_id = $v", r => Id(r, 0), ("$v", id)))
        {
            Below(child, path, depth + 1);
        }
    }

    /// <summary>
    /// Breadth-first over the entry and its descendants. The seen set keeps a parent cycle from
    /// looping, so each id appears once.
    /// </summary>
    private List<Guid> Subtree(Guid entryId)
    {
        var ids = new List<Guid>();
        var seen = new HashSet<Guid>();
        var next = new Queue<Guid>();
        // An id the index does not hold starts nothing, even if other rows name it as their
        // parent.
        if (Find(entryId) is not null)
        {
            next.Enqueue(entryId);
        }

        while (next.TryDequeue(out var id))
        {
            if (!seen.Add(id))
            {
                continue;
            }

            ids.Add(id);
            foreach (var child in Query("SELECT entry_id FROM entries WHERE parent_id = $v", r => Id(r, 0), ("$v", id)))
            {
                next.Enqueue(child);
            }
        }

        return ids;
    }

    private IndexedEntry? One(string condition, object value) =>
        Where(condition + " LIMIT 1", ("$v", value)).FirstOrDefault();

    /// <summary>
    /// The condition is pasted into the SQL under the alias e, which AwaitingLay and StrayParents
    /// refer to. Values always go through parameters.
    /// </summary>
    private List<IndexedEntry> Where(string condition, params (string Name, object? Value)[] values) =>
        Query($"SELECT {Columns} FROM entries e WHERE {condition}", Entry, values);

    /// <summary>
    /// Reads by ordinal in the order of Columns. remote_mtime is NOT NULL in the schema, so Moment
    /// gives a value for it.
    /// </summary>
    private static IndexedEntry Entry(SqliteDataReader r) => new()
    {
        EntryId = Id(r, 0),
        ParentId = r.IsDBNull(1) ? null : Id(r, 1),
        Name = r.GetString(2),
        Kind = Parse<EntryKind>(r.GetString(3)),
        Size = r.GetInt64(4),
        Revision = r.GetInt64(5),
        RemoteMTime = Moment(r, 6)!.Value,
        VersionId = r.IsDBNull(7) ? null : Id(r, 7),
        ContentHash = Text(r, 8),
        RemotePath = Text(r, 9),
        RemoteState = Parse<RemoteState>(r.GetString(10)),
        ShareLink = Text(r, 11),
        SyncedRevision = r.IsDBNull(12) ? null : r.GetInt64(12),
        SyncedHash = Text(r, 13),
        SyncedPath = Text(r, 14),
        LocalFileId = Text(r, 15),
        LocalMTime = Moment(r, 16),
        LocalSize = r.IsDBNull(17) ? null : r.GetInt64(17),
        PinState = Parse<PinState>(r.GetString(18)),
        SyncState = Parse<SyncState>(r.GetString(19)),
        ErrorCode = Text(r, 20),
    };

    /// <summary>
    /// Locking per call makes each single command atomic against other threads even outside a
    /// transaction. Returns the number of rows changed.
    /// </summary>
    internal int Run(string sql, params (string Name, object? Value)[] values)
    {
        lock (_lock)
        {
            using var command = Command(sql, values);
            return command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Gives the first column of the first row, or null when no row comes back.
    /// </summary>
    internal object? Scalar(string sql, params (string Name, object? Value)[] values)
    {
        lock (_lock)
        {
            using var command = Command(sql, values);
            return command.ExecuteScalar();
        }
    }

    /// <summary>
    /// All rows are read into a list inside the lock, so no caller ever iterates an open reader.
    /// The IEnumerable methods above therefore return complete snapshots.
    /// </summary>
    internal List<T> Query<T>(string sql, Func<SqliteDataReader, T> read, params (string Name, object? Value)[] values)
    {
        lock (_lock)
        {
            using var command = Command(sql, values);
            using var reader = command.ExecuteReader();
            var rows = new List<T>();
            while (reader.Read())
            {
                rows.Add(read(reader));
            }

            return rows;
        }
    }

    private T? First<T>(string sql, Func<SqliteDataReader, T> read, params (string Name, object? Value)[] values) =>
        Query(sql, read, values).FirstOrDefault();

    private SqliteCommand Command(string sql, (string Name, object? Value)[] values)
    {
        var command = NewCommand(sql);
        foreach (var (name, value) in values)
        {
            // Each value passes through Value first, so a null binds as DBNull and ids, enums,
            // times and flags take their stored form.
            command.Parameters.AddWithValue(name, Value(value));
        }

        return command;
    }

    /// <summary>The stored form of a value: big-endian ids, snake-case enums, round-trip times.</summary>
    internal static object Value(object? value) => value switch
    {
        null => DBNull.Value,
        Guid id => id.ToByteArray(true),
        Enum kind => Snake(kind),
        DateTimeOffset at => at.ToString("O", CultureInfo.InvariantCulture),
        bool yes => yes ? 1 : 0,
        _ => value,
    };

    /// <summary>
    /// The true flag reads the 16 bytes big-endian, matching ToByteArray(true) in Value, so an id
    /// read back equals the one stored.
    /// </summary>
    internal static Guid Id(SqliteDataReader r, int ordinal) => new(r.GetFieldValue<byte[]>(ordinal), true);

    internal static string? Text(SqliteDataReader r, int ordinal) => r.IsDBNull(ordinal) ? null : r.GetString(ordinal);

    /// <summary>
    /// Times are written with the O format and parsed back exactly with it, keeping the offset and
    /// full precision.
    /// </summary>
    private static DateTimeOffset? Moment(SqliteDataReader r, int ordinal) => r.IsDBNull(ordinal)
        ? null
        : DateTimeOffset.ParseExact(r.GetString(ordinal), "O", CultureInfo.InvariantCulture);

    /// <summary>
    /// SnakeCaseLower turns CreateFolder into create_folder and RelayFailed into relay_failed.
    /// </summary>
    internal static string Snake<T>(T value) where T : Enum => JsonNamingPolicy.SnakeCaseLower.ConvertName(value.ToString());

    /// <summary>
    /// Reverses Snake by dropping underscores and matching without case: relay_failed becomes
    /// relayfailed, which matches RelayFailed. Unknown text throws ArgumentException.
    /// </summary>
    internal static T Parse<T>(string text) where T : struct, Enum =>
        Enum.Parse<T>(text.Replace("_", "", StringComparison.Ordinal), ignoreCase: true);

    private sealed class Guard(object gate) : IDisposable
    {
        private object? _gate = gate;

        public void Dispose()
        {
            // The exchange lets only the first Dispose exit the monitor, so a second one cannot
            // release an entry the thread holds elsewhere.
            if (Interlocked.Exchange(ref _gate, null) is { } held)
            {
                Monitor.Exit(held);
            }
        }
    }
}

/// <summary>A transaction on the index; rolled back when disposed uncommitted.</summary>
public sealed class IndexTransaction : IDisposable
{
    private readonly LocalIndex _index;
    private readonly SqliteTransaction? _transaction;
    /// <summary>
    /// Makes Dispose run once, so each handle exits the monitor exactly once.
    /// </summary>
    private bool _ended;

    internal IndexTransaction(LocalIndex index, SqliteTransaction? transaction)
    {
        _index = index;
        _transaction = transaction;
    }

    /// <summary>Makes the changes durable; inside an outer transaction, they commit with it.</summary>
    public void Commit() => _transaction?.Commit();

    /// <summary>
    /// Has to run on the thread that called Begin, since Ended exits a monitor that only the
    /// holding thread may release.
    /// </summary>
    public void Dispose()
    {
        if (_ended)
        {
            return;
        }

        _ended = true;
        _index.Ended(_transaction);
    }
}
