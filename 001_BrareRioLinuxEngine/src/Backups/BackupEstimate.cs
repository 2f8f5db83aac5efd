/*
 * Immutable record whose equality compares all five values; Fits is stored, not computed here.
 */
namespace BrareRio.Linux.Engine.Backups;

public sealed record BackupEstimate(int Files, long Bytes, long AvailableBytes, bool Fits, int TooLarge);
