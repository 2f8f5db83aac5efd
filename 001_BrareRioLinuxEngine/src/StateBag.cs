using BrareRio.Core.Index;

namespace BrareRio.Linux.Engine;

/// <summary>The index's state table, where the service keeps what it must find again after a restart.</summary>
public sealed class StateBag(LocalIndex index)
{
    /// <summary>Stores the value under the key (null removes it); false when it was already so.</summary>
    public bool Set(string key, string? value)
    {
        if (string.Equals(index.GetState(key), value, StringComparison.Ordinal)) return false;
        index.SetState(key, value);
        return true;
    }
}
