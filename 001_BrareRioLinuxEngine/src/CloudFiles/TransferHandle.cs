namespace BrareRio.Linux.Engine.CloudFiles;

/// <summary>
/// One platform transfer: the connection its callback came through and its key within it.
/// </summary>
public readonly record struct TransferHandle(long ConnectionKey, long TransferKey);
