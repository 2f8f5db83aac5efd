using System.Collections.Generic;

using BrareRio.Core.Index;

using JsonException = System.Text.Json.JsonException;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace BrareRio.Linux.Engine.Backups;

/// <summary>One folder that is backed up.</summary>
internal sealed record BackupRecord
{
    /// <summary>Numbers what the backup list returns.</summary>
    public required long Id { get; init; }
    /// <summary>The folder that is backed up.</summary>
    public required string LocalPath { get; init; }
    /// <summary>The name it has on the account.</summary>
    public required string Name { get; init; }
    /// <summary>The folder it is kept inside on the account.</summary>
    public required string RemoteName { get; init; }
    /// <summary>The same folder by its identity. Tells one backup from another even when they have the same name.</summary>
    public System.Guid? RemoteFolder { get; init; }
    /// <summary>Whether it runs and is checked.</summary>
    public bool Enabled { get; init; } = true;
    /// <summary>When it last reached the account.</summary>
    public long? LastRunAt { get; init; }
    /// <summary>How much is kept under it.</summary>
    public long? Bytes { get; init; }
    /// <summary>How many files are kept under it.</summary>
    public int? Files { get; init; }
}

/// <summary>What a backup keeps on the account after it has been taken away, so the folder backup page can say what is there.</summary>
internal sealed record BackupTombstone
{
    /// <summary>Where it was on this machine. The page speaks in these folders, not in account names.</summary>
    public required string LocalPath { get; init; }
    /// <summary>Where it was kept on the account.</summary>
    public required string RemoteName { get; init; }
}

/// <summary>Which folders are backed up, remembered across restarts. The numbers are never used again, so a backup can not pick up a removed one's settings.</summary>
internal sealed record BackupList
{
    /// <summary>How many backups already taken away are still remembered, so the folder backup page can say what is there rather than stay silent.</summary>
    public const int TombstoneCap = 50;

    /// <summary>The number the next one gets.</summary>
    public long NextId { get; init; } = 1;
    /// <summary>Every backup.</summary>
    public IReadOnlyList<BackupRecord> Items { get; init; } = [];
    /// <summary>Backups taken away but not yet cleaned up off the account.</summary>
    public IReadOnlyList<BackupTombstone> Removed { get; init; } = [];
}

/// <summary>Stores the folders that are backed up inside the engine's own index. Two installations share neither index nor settings, so
/// the list has to live here rather than beside the login details in /etc.</summary>
internal sealed class BackupStore
{
    private LocalIndex _index;
    /// <summary>The key the index stores the list under.</summary>
    private const string Key = "backups";

    /// <summary>Keeps the list in the given index.</summary>
    public BackupStore(LocalIndex index) => _index = index;

    /// <summary>Reads the stored list; an empty one when none is stored or it can not be read.</summary>
    public BackupList Load()
    {
        // The read sits outside the try, so a failure of the index itself is not turned into an
        // empty list; only text that fails to parse is.
        string? text = _index.GetState(Key);
        // Nothing stored yet gives an empty list whose NextId is 1.
        if (text is null) return new();
        try
        {
            // Stored text that is the JSON literal null deserializes to null, so the fallback
            // keeps Load from ever returning null. Members missing from the stored text keep their
            // initial values: NextId 1 and empty Items and Removed.
            return JsonSerializer.Deserialize<BackupList>(text, BackupJson.Default.BackupList) ?? new();
        }
        catch (JsonException)
        {
            //  An unreadable list starts empty: losing the memory of them is better than the service not coming up.
            Journal.Note("backup", "the list of backups could not be read and starts empty");
            // Only JsonException is caught here; any other exception raised while parsing still
            // reaches the caller.
            return new();
        }
    }

    /// <summary>Stores the given list.</summary>
    public void Save(BackupList list) => _index.SetState(Key, JsonSerializer.Serialize(list, BackupJson.Default.BackupList));
}
