using System.Globalization;
using Microsoft.Data.Sqlite;

namespace BrareRio.Linux.Engine;

/// <summary>When an index error means the file is damaged, and how it is put out of the way.</summary>
public static class IndexRecovery
{
    /// <summary>
    /// Whether the error, or one it wraps, is SQLite saying the file is corrupt (SQLITE_CORRUPT)
    /// or not a database at all (SQLITE_NOTADB). Busy, locked or full say nothing about the file.
    /// </summary>
    public static bool Unusable(Exception e)
    {
        for (var at = e; at is not null; at = at.InnerException)
        {
            if (at is SqliteException { SqliteErrorCode: var code } && (code & 0xFF) is 11 or 26) return true;
        }
        return false;
    }

    /// <summary>
    /// Moves the index file and its journals aside under a dated name, so a new one can be made
    /// and the damaged one is still there to look at.
    /// </summary>
    public static void SetAside(string path, Exception damage)
    {
        var stamp = DateTimeOffset.UtcNow.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
        foreach (var suffix in (string[])["", "-wal", "-shm", "-journal"])
        {
            if (File.Exists(path + suffix)) File.Move(path + suffix, $"{path}.damaged-{stamp}{suffix}", overwrite: true);
        }
        Journal.Note("index", $"mis de côté ({damage.GetType().Name})");
    }
}
