/*
 * Readonly record struct of pending and failed counts, compared by value.
 */
namespace BrareRio.Linux.Engine.Backups;

public readonly record struct BackupTally(int Pending, int Failed);
