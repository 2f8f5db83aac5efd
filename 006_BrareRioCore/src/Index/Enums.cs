namespace BrareRio.Core.Index;

/// <summary>What a queued operation does; stored as snake-case text ("create_folder", "move").</summary>
public enum OperationKind { Upload, CreateFolder, Move, Rename, Trash, Download, Pin, Unpin }

/// <summary>What an activity line reports.</summary>
public enum ActivityKind { Added, Updated, FolderMade, Renamed, Relocated, Trashed, Removed, Setaside, Conflict, Hydrated }

/// <summary>Which way an activity line went.</summary>
public enum ActivityDirection { Upload, Down, Conflict }

/// <summary>Where an entry stands between this machine and the drive.</summary>
public enum SyncState { Synced, Queued, Pending, PendingUpload, Retrying, Failed, Error, Conflict, RelayFailed, Unsyncable, AccessRefused, QuotaRefused }

/// <summary>Whether the entry still exists on the drive.</summary>
public enum RemoteState { Present, Trashed, Purged }

/// <summary>Whether the entry is kept on this machine.</summary>
public enum PinState { Unpinned, Wanted, Pinned }

/// <summary>What became of a failed operation.</summary>
public enum FailureOutcome { Retry, GivenUp }
