// Stand-in for the drive's storage (not the real service): the account, its entry tree with
// revisions and versions, the changelog, upload sessions, content blocks by SHA-256, share links
// and the sign-in's codes and tokens. Held in memory for the run, under one lock.
using System.Security.Cryptography;

public sealed class Store(string email, string name, long quota, int blockSize, TimeSpan tokenLife)
{
    public sealed record Pending(string ClientId, string Redirect, string Challenge);
    public sealed record Tokens(string Access, string Refresh);
    public sealed record User(Guid Id, string Email, string Name);

    public sealed class Entry
    {
        public Guid Id { get; } = Guid.NewGuid();
        public Guid? ParentId { get; set; }
        public required string Kind { get; init; }
        public required string Name { get; set; }
        public long Size { get; set; }
        public DateTimeOffset MTime { get; set; }
        public long Revision { get; set; } = 1;
        public Guid? CurrentVersionId { get; set; }
        public DateTimeOffset? TrashedAt { get; set; }
        public List<Version> Versions { get; } = [];

        /// <summary>The entry as the API shows it.</summary>
        public object View() => new
        {
            id = Id, parent_id = ParentId, kind = Kind, name = Name, size = Size, mtime = MTime,
            revision = Revision, current_version_id = CurrentVersionId, trashed_at = TrashedAt,
        };
    }

    public sealed record Version(Guid Id, long Seq, long Size, DateTimeOffset MTime, string ContentHash, string[] Blocks);

    public sealed class Upload
    {
        public Guid Id { get; } = Guid.NewGuid();
        public required Guid ParentId { get; init; }
        public required string Name { get; init; }
        public required long Size { get; init; }
        public required DateTimeOffset MTime { get; init; }
        public Guid? BaseVersionId { get; init; }
        public required int BlockSize { get; init; }
        public required string?[] Chunks { get; init; }
        public string State { get; set; } = "open";
        public required DateTimeOffset ExpiresAt { get; init; }
        public Guid? EntryId { get; set; }
        public Guid? VersionId { get; set; }
    }

    public readonly Lock Gate = new();
    public readonly User Owner = new(Guid.NewGuid(), email, name);
    public readonly Guid TenantId = Guid.NewGuid();
    public readonly long Quota = quota;
    public readonly int BlockSize = blockSize;
    public readonly TimeSpan TokenLife = tokenLife;
    /// <summary>Changes a cursor of an earlier run cannot follow: this run's catalogue.</summary>
    public readonly string Epoch = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(4));
    public readonly Dictionary<Guid, Entry> Entries = [];
    /// <summary>The changelog: each change with the entry as it stood then.</summary>
    public readonly List<object> Feed = [];
    public readonly Dictionary<Guid, Upload> Uploads = [];
    public readonly Dictionary<string, byte[]> Blocks = [];
    public readonly Dictionary<string, (Guid Entry, DateTimeOffset Until)> Links = [];
    private readonly Dictionary<string, Pending> _codes = [];
    private readonly Dictionary<string, DateTimeOffset> _access = [];
    private readonly HashSet<string> _refresh = [];
    public Entry Root { get; } = new() { Kind = "root", Name = "" };

    public long Used => Entries.Values.Where(e => e.TrashedAt is null).Sum(e => e.Versions.Sum(v => v.Size));

    /// <summary>Records a change of the entry in the changelog, a new revision when it is not new.</summary>
    public void Changed(Entry entry, bool created = false)
    {
        if (!created) entry.Revision++;
        Entries[entry.Id] = entry;
        Feed.Add(new { kind = entry.TrashedAt is null ? "upserted" : "trashed", entry_id = entry.Id, entry = entry.View() });
    }

    public string Grant(Pending pending)
    {
        var code = Secret();
        lock (Gate) _codes[code] = pending;
        return code;
    }

    /// <summary>The code grant: once only, for the same client and redirect, with the PKCE verifier's hash.</summary>
    public Tokens? Redeem(string code, string clientId, string redirect, string challenge)
    {
        lock (Gate)
        {
            if (!_codes.Remove(code, out var pending) || pending.ClientId != clientId || pending.Redirect != redirect
                || pending.Challenge != challenge) return null;
            return Issue();
        }
    }

    /// <summary>The refresh grant: each refresh token is good once and is replaced.</summary>
    public Tokens? Refresh(string refresh)
    {
        lock (Gate) return _refresh.Remove(refresh) ? Issue() : null;
    }

    /// <summary>The user whose unexpired access token the request carries.</summary>
    public User? Bearer(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        lock (Gate)
            return header.StartsWith("Bearer ") && _access.TryGetValue(header[7..], out var until)
                && until > DateTimeOffset.UtcNow ? Owner : null;
    }

    private Tokens Issue()
    {
        var tokens = new Tokens(Secret(), Secret());
        _access[tokens.Access] = DateTimeOffset.UtcNow + TokenLife;
        _refresh.Add(tokens.Refresh);
        return tokens;
    }

    public static string Secret() => Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(24));
}
