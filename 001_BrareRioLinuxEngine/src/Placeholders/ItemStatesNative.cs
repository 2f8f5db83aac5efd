using System.Collections.Concurrent;

namespace BrareRio.Linux.Engine.Placeholders;

/// <summary>The badge an item shows in the file manager.</summary>
public enum ItemBadge
{
    Synced,
    Pending,
    Problem,
}

/// <summary>
/// L'état de chaque élément que lisent les badges. Sans plateforme de racine synchronisée, il n'y
/// a pas d'état d'élément à écrire dans le système : il est tenu ici, par chemin complet.
/// </summary>
public sealed class ItemStatesNative
{
    private readonly ConcurrentDictionary<string, (ItemBadge Badge, string? Note)> _states = new(StringComparer.Ordinal);

    /// <summary>Shows a badge on the item, with the note that explains it; null takes it off.</summary>
    public void Set(string fullPath, ItemBadge? badge, string? note = null)
    {
        if (badge is { } shown) _states[fullPath] = (shown, note);
        else _states.TryRemove(fullPath, out _);
    }

    /// <summary>The badge the item shows, if any, and its note.</summary>
    public (ItemBadge Badge, string? Note)? Get(string fullPath) =>
        _states.TryGetValue(fullPath, out var state) ? state : null;
}
