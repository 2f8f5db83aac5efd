using System.Data;
using Microsoft.Data.Sqlite;

namespace BrareRio.Core.Index;

/// Surgery on queued <c>op.json</c> payloads. Queued directory moves bake absolute
/// remote paths into their payloads (<see cref="LocalIndex.QueueMove"/>), so a queued
/// move needs the daemon's directory-cascade intervene when the source is itself queued
/// for move or deletion — the cascade has to land on the payload, or upload drains it
/// against a prefix that no longer exists.
public static class QueuedMoves
{
    /// Every queued <c>rename</c>/<c>move</c> with the entry it concerns.
    public static IReadOnlyList<QueuedMove> Read(LocalIndex index)
    {
        ArgumentNullException.ThrowIfNull(index);
        using var guard = index.Enter();
        using var command = index.NewCommand(
            "SELECT entry_id, payload FROM operations\n"
          + " WHERE entry_id IS NOT NULL AND op IN ('rename', 'move')\n"
          + " ORDER BY id");
        var queued = new List<QueuedMove>();
        using var reader = command.ExecuteReader();
        while (reader.Read())
            queued.Add(new QueuedMove(new Guid(reader.GetFieldValue<byte[]>(0), true), reader.GetString(1)));
        return queued;
    }

    /// Drops queued moves for an entry handed to a deleting directory cascade.
    public static int Drop(LocalIndex index, Guid entryId)
    {
        ArgumentNullException.ThrowIfNull(index);
        using var guard = index.Enter();
        using var command = index.NewCommand(
            "DELETE FROM operations WHERE entry_id = $entry AND op IN ('rename', 'move')");
        // Encoded big-endian to match the bytes Read decodes; a mismatched byte order would match
        // no rows and silently drop nothing.
        command.Parameters.AddWithValue("$entry", entryId.ToByteArray(true));
        // Returns the number of jobs removed, zero when the entry had none queued.
        return command.ExecuteNonQuery();
    }
}
