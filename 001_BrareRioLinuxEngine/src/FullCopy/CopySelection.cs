using System.Text.Json;
using BrareRio.Core.Api;
using BrareRio.Core.Index;

namespace BrareRio.Linux.Engine.FullCopy;

/// <summary>
/// Les dossiers décochés de la copie intégrale, tenus dans l'état de l'index.
///
/// Décocher est une décision de l'utilisateur, jamais de l'application. <see cref="Confirmed"/>
/// note qu'un retrait a été confirmé.
/// </summary>
public sealed class CopySelection
{
    /// <summary>En état de l'index : les dossiers exclus de la copie, un tableau de Guid en JSON.</summary>
    public const string StateKey = "linux.full_copy.unchecked";

    /// <summary>En état de l'index : un retrait a été confirmé.</summary>
    public const string ConfirmedKey = "linux.full_copy.confirmed";

    /// <summary>
    /// Guards the cached set, both loading it and changing it.
    /// </summary>
    private readonly System.Threading.Lock _gate = new();

    private HashSet<Guid>? _unchecked;

    public CopySelection(LocalIndex index) => Index = index;

    public LocalIndex Index { get; }

    public IReadOnlyCollection<Guid> Unchecked
    {
        // Returns a copy, so callers do not see later changes.
        get { lock (_gate) return [.. Load()]; }
    }

    /// <summary>Les noms des dossiers décochés : jamais badgés.</summary>
    public IEnumerable<string> Names => Unchecked.Select(Index.Find).OfType<IndexedEntry>().Select(folder => folder.Name);

    /// <summary>True si une entrée tombe dans un dossier non coché, le sien compris.</summary>
    public bool Excludes(IndexedEntry entry)
    {
        ArgumentNullException.ThrowIfNull(entry);

        HashSet<Guid> @unchecked;
        lock (_gate) @unchecked = Load();
        if (@unchecked.Count == 0) return false;

        var ancestor = entry;
        // Walks up at most 512 ancestors. The entry's own id counts as one of them.
        for (var depth = 0; depth < 512 && ancestor is not null; depth++)
        {
            // An entry under a disappeared ancestor is not excluded.
            if (ancestor.Kind == EntryKind.Disappeared) return false;
            if (@unchecked.Contains(ancestor.EntryId)) return true;
            ancestor = ancestor.ParentId is { } parent ? Index.Find(parent) : null;
        }
        return false;
    }

    /// <summary>Vrai dès qu'un retrait a été confirmé.</summary>
    public bool Confirmed
    {
        // Any non-empty stored value counts as confirmed.
        get => Index.GetState(ConfirmedKey) is { Length: > 0 };
    }

    /// <summary>Note qu'un retrait a été confirmé.</summary>
    public void Confirm() => Index.SetState(ConfirmedKey, "1");

    /// <summary>Un dossier coupé de la copie. Une décision de l'utilisateur, jamais de l'application.</summary>
    public void Uncheck(Guid folderId) => Change(set => set.Add(folderId));

    /// <summary>Il revient dans la copie. Les sous-dossiers décochés n'y reviennent pas tous seuls.</summary>
    public void Check(Guid folderId) => Change(set => set.Remove(folderId));

    private void Change(Func<HashSet<Guid>, bool> change)
    {
        lock (_gate)
        {
            var set = new HashSet<Guid>(Load());
            // Adding an id that is already there, or removing one that is absent, writes nothing.
            if (!change(set)) return;
            // The ids are sorted, so the same set is always stored as the same text.
            Index.SetState(StateKey, JsonSerializer.Serialize(
                set.Order().ToArray(), CopyJson.Default.GuidArray));
            _unchecked = set;
        }
    }

    private HashSet<Guid> Load()
    {
        // Loaded once. Changes to the stored state made outside this instance are not picked up
        // afterwards.
        if (_unchecked is not null) return _unchecked;
        var set = new HashSet<Guid>();
        var raw = Index.GetState(StateKey);
        if (raw is { Length: > 0 })
        {
            try
            {
                foreach (var id in JsonSerializer.Deserialize(raw, CopyJson.Default.GuidArray) ?? [])
                    set.Add(id);
            }
            catch (JsonException)
            {
                // An unreadable selection is treated as empty, which leaves every folder checked.
                // The next change overwrites it.
                Journal.Note("copie", "selection unreadable");
            }
        }
        _unchecked = set;
        return set;
    }
}
