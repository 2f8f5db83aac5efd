/*
 * Immutable record pairing a folder key with its name, local path and Added flag.
 */
namespace BrareRio.Linux.Engine.Backups;

public sealed record KnownFolder(string Key, string Name, string LocalPath, bool Added);
