/*
 * Checks that an index file SQLite cannot read as a database counts as unusable even when wrapped
 * in another exception, while a busy error does not. Setting the damaged file aside moves both it
 * and its -wal journal out of the way.
 */
using BrareRio.Linux.Engine;
using Microsoft.Data.Sqlite;

namespace BrareRio.Tests.Engine;

public class IndexRecoveryTests
{
    [Fact]
    public void A_file_that_is_not_a_database_is_unusable_and_set_aside_with_its_journal()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            var path = Path.Combine(folder, "index.db");
            // 4096 bytes of text make a file that SQLite cannot open as a database.
            File.WriteAllText(path, new string('x', 4096));
            File.WriteAllText(path + "-wal", "");
            var damage = Assert.ThrowsAny<SqliteException>(() =>
            {
                // Pooling is off so that no pooled connection keeps the file open after this
                // block.
                using var connection = new SqliteConnection($"Data Source={path};Pooling=False");
                connection.Open();
                using var command = connection.CreateCommand();
                command.CommandText = "SELECT count(*) FROM sqlite_master";
                command.ExecuteScalar();
            });

            Assert.True(IndexRecovery.Unusable(new InvalidOperationException("wrapped", damage)));
            // Code 5 is SQLite's busy result, which must not count as damage.
            Assert.False(IndexRecovery.Unusable(new SqliteException("busy", 5)));
            IndexRecovery.SetAside(path, damage);
            Assert.False(File.Exists(path));
            Assert.False(File.Exists(path + "-wal"));
            // Both the index and its journal end up renamed with a damaged- suffix.
            Assert.Equal(2, Directory.GetFiles(folder, "index.db.damaged-*").Length);
        }
        finally { Directory.Delete(folder, true); }
    }
}
