using System;
using System.IO;
using System.Threading;

namespace BrareRio.Linux.Engine;

public sealed record class LocationChoice(
    string Folder,              // Echo the input so a stale answer can be put beside what was asked.
    string? Refusal,            // Null when the folder is acceptable, otherwise the refusal token that blocks it.
    long? FreeBytes,            // Null when the filesystem does not report it — a fact, not zero.
    bool IsDefault);            // Whether the folder is the one offered by default.

public sealed class FirstRun
{
    private readonly string? _path;
    private readonly bool _guided;
    private readonly string? _offered;
    private readonly Func<DateTimeOffset> _now;
    private readonly bool _fresh;

    private readonly System.Threading.Lock _gate = new();
    private SetupRecord _record = new();
    private bool _startAllowed;
    private string _candidate;
    private System.Threading.Tasks.TaskCompletionSource<string>? _chosen;
    private int _waiting;

    public FirstRun(
        string stateRoot,
        bool guided,
        string? offered = null,
        Func<DateTimeOffset>? now = null)
    {
        ArgumentException.ThrowIfNullOrEmpty(stateRoot);
        _guided = guided;
        _offered = offered;
        _now = now ?? (() => DateTimeOffset.UtcNow);

        if (!guided && offered is not null)
        {
            Root = offered; _candidate = offered;
            return;
        }

        _path = Path.Combine(stateRoot, "setup.json");
        _record = Load(_path);
        var claim = new RootOwner(Path.Combine(stateRoot, "root.json")).Read();
        _fresh = claim is null && RootOwner.Indexed(stateRoot).Count == 0;
        // Precedence: root claim, then saved choice, then offered folder, then installation
        // default.
        Root = claim?.Root ?? _record.DriveRoot ?? offered ?? Installation.Current.DefaultRoot;
        _candidate = Root;
    }

    // Where the engine writes and reads, right now.
    public string Root { get; private set; }

    public bool Pending { get { using (_gate.EnterScope()) return IsPending; } }

    public bool RootChosen { get { using (_gate.EnterScope()) return !IsPending || _record.DriveRoot is not null; } }

    // Whether a caller is inside `RootAsync` right now.
    public bool AwaitingRoot { get { using (_gate.EnterScope()) return _waiting > 0; } }

    internal bool HoldsStart { get { using (_gate.EnterScope()) return IsPending && _record.DriveRoot is null && !_startAllowed; } }

    // The surface has a body only while it has something to ask: not yet set up and no folder chosen.
    public bool WantsWindow { get { using (_gate.EnterScope()) return IsPending && _record.DriveRoot is null; } }

    /// <summary>
    /// Pending only for guided runs that are not completed, and only on a fresh install (no root
    /// claim, nothing indexed) or once a folder is already recorded. An existing install without a
    /// setup record is never pending.
    /// </summary>
    private bool IsPending => _guided && _record.CompletedAt is null && (_fresh || _record.DriveRoot is not null);

    public void AllowStart()
    {
        using (_gate.EnterScope()) _startAllowed = true;
    }

    public LocationChoice Location()
    {
        string folder; using (_gate.EnterScope()) folder = _record.DriveRoot ?? _candidate;
        var facts = DriveLocation.Probe(folder);
        return new(facts.Folder, DriveLocation.Judge(facts), facts.FreeBytes, IsOffered(folder));
    }

    // The user typed, or browsed to, a folder: ask about the one they named without deciding anything.
    // The record stays pending until `Choose` and nothing is written.
    public LocationChoice Propose(string folder)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(folder);
        // Once a folder is committed, proposals are ignored and report the committed folder.
        using (_gate.EnterScope()) if (IsPending && _record.DriveRoot is null) _candidate = folder;
        return Location();
    }

    public LocationChoice ProposeDefault() => Propose(_offered ?? Installation.Current.DefaultRoot);

    // Commit: returns null when `Root` is now the choice, or the refusal that blocks it.
    public string? Choose()
    {
        string candidate;
        lock (_gate)
        {
            if (!IsPending || _record.DriveRoot is not null) return null;
            // Committing needs either `AllowStart` or a live `RootAsync` caller; otherwise the
            // choice has no one to act on it yet.
            if (!_startAllowed && _waiting == 0) return "sign_in_first";
            candidate = _candidate;
        }

        // Probing and creating the folder happen outside the gate, so the gate is taken again
        // below and the commit is re-checked there.
        var facts = DriveLocation.Probe(candidate);
        var refusal = DriveLocation.Judge(facts);
        if (refusal is not null) return refusal;

        // Materialise before committing.
        try { Directory.CreateDirectory(facts.Folder); }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            Journal.Note("premier lancement", $"dossier non créé ({error.GetType().Name})");
            return "access_denied";
        }

        System.Threading.Tasks.TaskCompletionSource<string>? chosen;
        using (_gate.EnterScope())
        {
            if (_record.DriveRoot is not null) return null;  // A concurrent Choose already committed.
            if (!Save(_record with { DriveRoot = facts.Folder })) return "busy";
            // Capture the waiters' source under the gate but complete it outside, so continuations
            // never run while the gate is held.
            Root = facts.Folder; _candidate = facts.Folder; chosen = _chosen;
        }
        Journal.Note("premier lancement", "emplacement choisi");  // Kind, never the folder.
        chosen?.TrySetResult(facts.Folder);
        return null;
    }

    /// <summary>True once a reminder has been asked for.</summary>
    public bool Reminded => _record.RemindedAt is not null;

    public bool Remind()
    {
        // The first reminder is kept; later calls succeed without rewriting its time.
        using (_gate.EnterScope())
            return _record.RemindedAt is not null
                || _path is null
                || Save(_record with { RemindedAt = _now() });
    }

    public bool Complete()
    {
        // When nothing is pending this succeeds without writing.
        using (_gate.EnterScope()) if (IsPending && !Save(_record with { CompletedAt = _now() })) return false;
        Journal.Note("premier lancement", "terminé");  // Phase boundary, counts only.
        return true;
    }

    // Waits until a folder is chosen; returns `Root` at once when nothing is pending. Cancelling leaves it
    // unchosen rather than choosing a default the user did not look at.
    internal async System.Threading.Tasks.Task<string> RootAsync(CancellationToken cancellationToken)
    {
        System.Threading.Tasks.TaskCompletionSource<string> source;
        using (_gate.EnterScope())
        {
            if (!IsPending || _record.DriveRoot is not null) return Root;
            // One source is shared by every waiter. Asynchronous continuations keep them from
            // running inline on the thread that calls `Choose`.
            source = _chosen ??= new(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);
            _waiting++;
        }
        // Cancelling ends only this wait; the shared source stays for others. The decrement keeps
        // `AwaitingRoot` and `Choose`'s check matched to live callers.
        try { return await source.Task.WaitAsync(cancellationToken).ConfigureAwait(false); }
        finally { using (_gate.EnterScope()) _waiting--; }
    }

    /// <summary>
    /// Trailing separator and case are ignored: "/home/a/Drive/" matches "/home/a/drive".
    /// </summary>
    private bool IsOffered(string folder) => string.Equals(
        Path.TrimEndingDirectorySeparator(folder), Path.TrimEndingDirectorySeparator(_offered ?? Installation.Current.DefaultRoot),
        StringComparison.OrdinalIgnoreCase);

    private bool Save(SetupRecord next)
    {
        // Without a path the record lives in memory only and saving cannot fail.
        if (_path is null) { _record = next; return true; }
        try
        {
            var directory = Path.GetDirectoryName(_path);
            if (directory is { Length: > 0 }) Directory.CreateDirectory(directory);
            // Write beside the file, then move it over, so an interrupted write leaves the
            // previous record whole.
            var staging = _path + ".tmp";
            File.WriteAllText(staging, System.Text.Json.JsonSerializer.Serialize(next, FirstRunJson.Default.SetupRecord));
            File.Move(staging, _path, overwrite: true);
            // Memory changes only after the file does, so `_record` always matches what was last
            // written.
            _record = next;
            return true;
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            Journal.Note("premier lancement", $"non enregistré ({error.GetType().Name})");
            return false;
        }
    }

    private static SetupRecord Load(string path)
    {
        try
        {
            // A file that deserializes to null counts as a fresh record.
            return File.Exists(path)
                ? System.Text.Json.JsonSerializer.Deserialize(File.ReadAllText(path), FirstRunJson.Default.SetupRecord) ?? new()
                : new();
        }
        // An unreadable record is a fresh start, never a blocked one.
        catch (Exception error) when (error is IOException or UnauthorizedAccessException or System.Text.Json.JsonException or NotSupportedException)
        {
            Journal.Note("premier lancement", $"illisible ({error.GetType().Name})");
            return new();
        }
    }
}

[System.Text.Json.Serialization.JsonSourceGenerationOptions(
    WriteIndented = true,
    DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull)]
[System.Text.Json.Serialization.JsonSerializable(typeof(SetupRecord))]
internal sealed partial class FirstRunJson : System.Text.Json.Serialization.JsonSerializerContext;
