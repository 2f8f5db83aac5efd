/*
 * Takes this machine's queued changes and carries them out against the server, one operation at a
 * time. RunAsync loops: unless held, it runs a pass with DrainAsync, then waits on a wake signal
 * for a time worked out from the queue's next due time. Each pass first completes stuck operations
 * whose local item is gone. It then runs folder creation, move, rename and trash in order, and
 * after that runs the remaining operations up to four at once. Every operation goes through
 * OneAsync, which sends it by kind to a handler, completes it or classifies the failure for the
 * queue, and records activity. Handlers that reach the server write the result into the index
 * through Settle, which also updates placeholders through Adopt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using BrareRio.Core.Api;
using BrareRio.Core.Auth;
using BrareRio.Core.Engine;
using BrareRio.Core.Index;
using BrareRio.Core.Transfer;
using BrareRio.Linux.Engine.CloudFiles;
using BrareRio.Linux.Engine.FullCopy;
using BrareRio.Linux.Sync;
using ActivityKind = BrareRio.Core.Index.ActivityKind;
namespace BrareRio.Linux.Engine;
/// <summary>
/// Sends this machine's own changes up, operation by operation.
/// </summary>
public sealed class SyncWorker : IDisposable
{
	/// <summary>
	/// Longest wait between passes: used while paused and when nothing is due, and the cap that
	/// Until applies to any due time.
	/// </summary>
	public static readonly TimeSpan Quiet = TimeSpan.FromMinutes(5);
	/// <summary>
	/// Wait after a whole pass throws an unexpected exception, before the loop tries again.
	/// </summary>
	public static readonly TimeSpan Recover = TimeSpan.FromSeconds(30);
	/// <summary>
	/// Postponement for account_restricted, and for a signed-out refusal once a sign-in has ended.
	/// </summary>
	public static readonly TimeSpan RefusedWaits = TimeSpan.FromSeconds(30);
	/// <summary>
	/// Postponement used only for quota_exceeded.
	/// </summary>
	public static readonly TimeSpan DoesNotFitWaits = TimeSpan.FromMinutes(10);
	/// <summary>
	/// Number of non-structural operations a pass runs at the same time, enforced by the slots
	/// semaphore in DrainAsync.
	/// </summary>
	public const int Parallelism = 4;
	/// <summary>
	/// Size of the batch DrainAsync asks the queue for on each pass.
	/// </summary>
	public const int Batch = 32;
	/// <summary>
	/// Outcome counters for one pass; concurrent Lease tasks bump them with Interlocked, and Freeze
	/// reads them with Volatile.Read into a WorkPass once all tasks have finished.
	/// </summary>
	private sealed class Tally
	{
		private int _carried;
		private int _retrying;
		private int _givenUp;
		public void Carried()
		{
			Interlocked.Increment(ref _carried);
		}
		/// <summary>
		/// Only GivenUp counts as given up; every other outcome, including postponements reported
		/// as Retry, counts as retrying.
		/// </summary>
		public void Failed(FailureOutcome outcome)
		{
			if (outcome == FailureOutcome.GivenUp)
			{
				Interlocked.Increment(ref _givenUp);
			}
			else
			{
				Interlocked.Increment(ref _retrying);
			}
		}
		public WorkPass Freeze()
		{
			return new WorkPass
			{
				Carried = Volatile.Read(in _carried),
				Retrying = Volatile.Read(in _retrying),
				GivenUp = Volatile.Read(in _givenUp)
			};
		}
	}
	private readonly LocalIndex _index;
	private readonly PendingWork _work;
	private readonly BrareRioClient _client;
	private readonly DiskScanner _scanner;
	private readonly Uploader _uploader;
	private readonly IPlaceholders? _placeholders;
	private readonly Func<PauseReason?>? _held;
	private readonly Action<ActivityRecord>? _recorded;
	private readonly TransferBoard? _board;
	private readonly RecycledCopies? _recycled;
	private readonly Func<DateTimeOffset> _now;
	/// <summary>
	/// Wake signal with a maximum count of one: Nudge releases it and RunAsync waits on it, so
	/// several nudges during one pass end only one wait.
	/// </summary>
	private readonly SemaphoreSlim _wake;
	private bool _disposed;
	/// <summary>
	/// Class name of the last pass failure written to the journal, so a repeated failure of the
	/// same type is journaled once until a different type appears.
	/// </summary>
	private string? _noted;
	/// <summary>
	/// Code thrown by FolderAt when a parent folder is not known and alive; Classify marks it as a
	/// network failure.
	/// </summary>
	private const string ParentUnknown = "parent_unknown";
	public const string SignedOut = "signed_out";
	private const string StorageNotReady = "storage_not_ready";
	/// <summary>
	/// Two of the codes Classify returns for calls that did not reach the server or did not finish.
	/// </summary>
	public static readonly IReadOnlyCollection<string> NetworkCodes = new[] { "unreachable", "timeout" };
	public SyncWorker(LocalIndex index, PendingWork work, BrareRioClient client, DiskScanner scanner, Uploader uploader, IPlaceholders? placeholders = null, Func<PauseReason?>? held = null, Func<DateTimeOffset>? now = null, Action<ActivityRecord>? recorded = null, TransferBoard? board = null, RecycledCopies? recycled = null)
	{
		_index = index;
		_work = work;
		_client = client;
		_scanner = scanner;
		_uploader = uploader;
		_placeholders = placeholders;
		_held = held;
		_recorded = recorded;
		_board = board;
		_recycled = recycled;
		// Clock used by Until and Line; falls back to the current UTC time.
		_now = now ?? (() => DateTimeOffset.UtcNow);
		_wake = new SemaphoreSlim(0, 1);
	}
	/// <summary>
	/// Raised when a change went through, so the shell can refresh.
	/// </summary>
	public event EventHandler? Progressed;
	/// <summary>
	/// Raised when the folder no longer matches the catalog and the feed has to be read again.
	/// </summary>
	public event EventHandler? FeedStale;
	/// <summary>
	/// The class name of whatever last stopped a pass.
	/// </summary>
	public string? Trouble { get; private set; }
	/// <summary>
	/// Fetches server copies for download operations; without it they are skipped.
	/// </summary>
	public CopyDownload? Downloads { get; init; }
	/// <summary>
	/// Fires when the server refuses work because of the account's state; the string is that state.
	/// </summary>
	public event EventHandler<string>? AccountRefused;
	/// <summary>
	/// Asked after the server refuses a request as signed out; <see langword="true" /> means a sign-in has ended and the work is postponed rather than failed.
	/// </summary>
	public Func<bool>? SignInEnded { get; set; }
	/// <summary>
	/// Fires when the server refuses a request as signed out and no sign-in has ended.
	/// </summary>
	public event EventHandler? SignInRefused;
	/// <summary>
	/// Fires when a pass fails as a whole.
	/// </summary>
	public event EventHandler<Exception>? Faulted;
	/// <summary>
	/// Marks the worker as disposed and releases its wake signal.
	/// </summary>
	public void Dispose()
	{
		// Set before the semaphore is disposed so later Nudge calls return early; a Nudge that
		// races past the flag is covered by its ObjectDisposedException catch.
		_disposed = true;
		_wake.Dispose();
	}
	/// <summary>
	/// Asks for another look without changing anything, ending the current wait so queued work is looked at now.
	/// </summary>
	public void Nudge()
	{
		if (_disposed)
		{
			return;
		}
		// A pending release already ends the next wait, so a second one is not needed.
		if (_wake.CurrentCount > 0)
		{
			return;
		}
		// The count check and Release are not atomic; when two callers both see zero, the second
		// Release throws SemaphoreFullException, which is ignored, as is disposal in between.
		try
		{
			_wake.Release();
		}
		catch (Exception error) when (error is SemaphoreFullException || error is ObjectDisposedException)
		{
		}
	}
	/// <summary>
	/// Runs until cancelled. Each round starts with a Quiet wait; when _held reports a pause, the
	/// round skips the pass and waits that long.
	/// </summary>
	public async Task RunAsync(CancellationToken cancellationToken)
	{
		while (!cancellationToken.IsCancellationRequested)
		{
			TimeSpan waits = Quiet;
			try
			{
				PauseReason? pauseReason = _held?.Invoke();
				if (!pauseReason.HasValue)
				{
					// Example: a pass that carried 3 operations gives a zero wait and another pass
					// at once; a pass that carried none with the next due in 90 seconds waits 90
					// seconds unless nudged.
					waits = (await DrainAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false)).Carried > 0 ? TimeSpan.Zero : Until(_work.NextDue());
				}
			}
			catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
			{
				break;
			}
			catch (Exception e)
			{
				// Trouble always takes the latest failure class, but the journal gets a line only
				// when it differs from the last one written.
				Trouble = e.GetType().Name;
				if (!string.Equals(_noted, Trouble, StringComparison.Ordinal))
				{
					_noted = Trouble;
					Journal.Note("envois", "passe en échec : " + Trouble);
				}
				waits = Recover;
				Tell(e);
			}
			// A zero wait loops straight away without touching the signal, so any pending nudge
			// stays for the next wait.
			if (waits <= TimeSpan.Zero)
			{
				continue;
			}
			try
			{
				// Returns on a nudge or on timeout, and either way the loop runs the next pass;
				// cancellation or disposal of the signal ends the loop.
				await _wake.WaitAsync(waits, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			}
			catch (Exception error) when (error is OperationCanceledException || error is ObjectDisposedException)
			{
				break;
			}
		}
	}
	/// <summary>
	/// One pass over the queue; with nothing ready it returns an all-zero WorkPass, which RunAsync
	/// reads as nothing carried.
	/// </summary>
	public async Task<WorkPass> DrainAsync(CancellationToken cancellationToken = default(CancellationToken))
	{
		ForgetGone();
		IReadOnlyList<Operation> batch = _work.Ready(Batch);
		if (batch.Count == 0)
		{
			return default(WorkPass);
		}
		Tally pass = new Tally();
		// Structural operations run one after another in batch order before any upload, so a
		// folder created in this batch is in the index when an upload into it looks up its parent
		// with FolderAt.
		foreach (Operation operation in batch.Where(Structural))
		{
			await OneAsync(operation, pass, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
		}
		using SemaphoreSlim slots = new SemaphoreSlim(Parallelism, Parallelism);
		await Task.WhenAll(from operation in batch.Where((Operation o) => !Structural(o))
			select Lease(operation)).ConfigureAwait(continueOnCapturedContext: false);
		// Counts are frozen after every task has ended; Progressed fires only when at least one
		// operation went through.
		WorkPass result = pass.Freeze();
		if (result.Carried > 0)
		{
			Progressed?.Invoke(this, EventArgs.Empty);
		}
		return result;
		// Releases its slot in finally, so a rethrown cancellation from OneAsync cannot leak a
		// slot; a cancelled WaitAsync makes WhenAll throw and ends the pass.
		async Task Lease(Operation operation)
		{
			await slots.WaitAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			try
			{
				await OneAsync(operation, pass, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			}
			finally
			{
				slots.Release();
			}
		}
	}
	/// <summary>
	/// Completes stuck operations whose local subject has gone: an upload whose path is missing,
	/// now a directory, or superseded, and a folder creation whose path is no longer a directory.
	/// Other kinds, and operations without a path, stay queued.
	/// </summary>
	private void ForgetGone()
	{
		foreach (Operation item in _work.Stuck(200))
		{
			string path = Read(item).Path;
			if (string.IsNullOrEmpty(path))
			{
				continue;
			}
			bool obsolete = item.Kind switch
			{
				OperationKind.Upload => _scanner.Inspect(path) is not { } disk || disk.IsDirectory || Superseded(item, disk, path), 
				OperationKind.CreateFolder => _scanner.Inspect(path) is not { IsDirectory: true }, 
				_ => false, 
			};
			if (obsolete)
			{
				_work.Complete(item.Id);
			}
		}
	}
	/// <summary>
	/// Applies only to a new upload (no EntryId) whose content is not on disk. It is true when an
	/// index entry is synced at that path, or when an entry at that remote path is still alive on
	/// the server, so there is nothing new to send.
	/// </summary>
	private bool Superseded(Operation operation, DiskItem disk, string path)
	{
		if (!operation.EntryId.HasValue && !disk.OnDisk)
		{
			if (_index.FindBySyncedPath(path) == null)
			{
				IndexedEntry indexedEntry = _index.FindByRemotePath(path);
				if (indexedEntry != null)
				{
					return indexedEntry.RemoteAlive;
				}
				return false;
			}
			return true;
		}
		return false;
	}
	private static bool Structural(Operation operation)
	{
		return operation.Kind switch
		{
			OperationKind.CreateFolder => true, 
			OperationKind.Move => true, 
			OperationKind.Rename => true, 
			OperationKind.Trash => true, 
			_ => false, 
		};
	}
	/// <summary>
	/// On success the operation is completed before its entry's sync state is touched. The entry
	/// becomes Synced when it was Pending, or when it was Retrying with the same error code this
	/// operation last failed with. Example: Retrying with read_error and LastError read_error
	/// becomes Synced, while Retrying with forbidden left by another operation stays as it is.
	/// </summary>
	private async Task OneAsync(Operation operation, Tally pass, CancellationToken cancellationToken)
	{
		long started = Stopwatch.GetTimestamp();
		try
		{
			ActivityRecord? activityRecord = await CarryAsync(operation, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			_work.Complete(operation.Id);
			// A null record means the handler found nothing to do; the operation is still
			// completed and counted as carried.
			DebugTrace.Note("travail", Traced(operation, (activityRecord == null) ? "sans objet" : "fait", started, activityRecord?.Size));
			if (operation.EntryId.HasValue && _index.Find(operation.EntryId.Value) is IndexedEntry indexedEntry)
			{
				string? errorCode = indexedEntry.ErrorCode;
				string lastError = operation.LastError;
				if (indexedEntry.SyncState == SyncState.Pending || (indexedEntry.SyncState == SyncState.Retrying && errorCode != null && errorCode == lastError))
				{
					_index.SetSyncState(operation.EntryId.Value, SyncState.Synced, null);
				}
			}
			if (activityRecord != null)
			{
				Record(activityRecord);
			}
			pass.Carried();
		}
		catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
		{
			DebugTrace.Note("travail", Traced(operation, "arrêtée", started));
			throw;
		}
		catch (Exception e)
		{
			// These two account states postpone rather than fail: 10 minutes for quota_exceeded
			// and 30 seconds for account_restricted. AccountRefused is raised once per affected
			// operation.
			if (e is AccountStateException accountStateException && (accountStateException.State == "quota_exceeded" || accountStateException.State == "account_restricted"))
			{
				DebugTrace.Note("travail", Traced(operation, "reportée " + accountStateException.State, started));
				_work.Postpone(operation, accountStateException.State, (accountStateException.State == "quota_exceeded") ? DoesNotFitWaits : RefusedWaits);
				AccountRefused?.Invoke(this, accountStateException.State);
				pass.Failed(FailureOutcome.Retry);
				return;
			}
			// When SignInEnded is unset or returns false, the refusal raises SignInRefused and
			// falls through to Classify, which gives a definitive signed_out failure.
			if (e is SignedOutException && (SignInEnded?.Invoke() ?? false))
			{
				_work.Postpone(operation, SignedOut, RefusedWaits);
				pass.Failed(FailureOutcome.Retry);
				return;
			}
			if (e is SignedOutException)
			{
				SignInRefused?.Invoke(this, EventArgs.Empty);
			}
			// A stale result raises FeedStale before the queue's Fail decides whether to retry or
			// give up.
			var (code, definitive, stale, network) = Classify(e);
			if (stale)
			{
				FeedStale?.Invoke(this, EventArgs.Empty);
			}
			FailureOutcome failureOutcome = _work.Fail(operation, code, definitive, network);
			DebugTrace.Note("travail", Traced(operation, string.Create(CultureInfo.InvariantCulture, $"échec {code} {failureOutcome} {e.GetType().Name}"), started));
			// A failure line is recorded only for operations that were given up and that Describe
			// can turn into an activity.
			if (failureOutcome == FailureOutcome.GivenUp && Describe(operation) is { } line)
			{
				Record(line with
				{
					Succeeded = false,
					Code = code
				});
			}
			pass.Failed(failureOutcome);
		}
	}
	/// <summary>
	/// Trace line with kind, id, entry id or "nouveau", the attempt number (Attempts plus one), how
	/// it ended, elapsed time, and the size in bytes when known.
	/// </summary>
	private static string Traced(Operation operation, string ended, long started, long? size = null)
	{
		return string.Create(CultureInfo.InvariantCulture, $"{operation.Kind} #{operation.Id} {operation.EntryId?.ToString("D") ?? "nouveau"} essai {operation.Attempts + 1} {ended} {TracingHandler.Elapsed(started)}{(size.HasValue ? $" {size.Value} o" : string.Empty)}");
	}
	/// <summary>
	/// Move and Rename share MoveAsync, which works out itself whether the parent, the name or both
	/// changed. Downloads with no Downloads set, and unknown kinds, return null and are therefore
	/// completed as nothing to do.
	/// </summary>
	private Task<ActivityRecord?> CarryAsync(Operation operation, CancellationToken cancellationToken)
	{
		return operation.Kind switch
		{
			OperationKind.Upload => UploadAsync(operation, cancellationToken), 
			OperationKind.CreateFolder => MakeFolderAsync(operation, cancellationToken), 
			OperationKind.Move => MoveAsync(operation, cancellationToken), 
			OperationKind.Rename => MoveAsync(operation, cancellationToken), 
			OperationKind.Trash => TrashAsync(operation, cancellationToken), 
			OperationKind.Pin => Run(delegate
			{
				Pin(operation, PinState.Wanted);
			}), 
			OperationKind.Unpin => Run(delegate
			{
				Pin(operation, PinState.Unpinned);
			}), 
			OperationKind.Download => Downloads?.RunAsync(operation, cancellationToken) ?? Task.FromResult<ActivityRecord?>(null), 
			_ => Task.FromResult<ActivityRecord?>(null), 
		};
	}
	/// <summary>
	/// Runs the action synchronously; an exception is thrown while CarryAsync is being called,
	/// which is still inside OneAsync's try.
	/// </summary>
	private static Task<ActivityRecord?> Run(Action action)
	{
		action();
		return Task.FromResult<ActivityRecord?>(null);
	}
	/// <summary>
	/// A handler that throws must not break the run loop; its class name replaces Trouble instead.
	/// </summary>
	private void Tell(Exception failure)
	{
		try
		{
			Faulted?.Invoke(this, failure);
		}
		catch (Exception ex) when (!(ex is OutOfMemoryException))
		{
			Trouble = ex.GetType().Name;
		}
	}
	/// <summary>
	/// Same guard as Tell, for the activity callback.
	/// </summary>
	private void Record(ActivityRecord line)
	{
		if (_recorded == null)
		{
			return;
		}
		try
		{
			_recorded(line);
		}
		catch (Exception ex) when (!(ex is OutOfMemoryException))
		{
			Trouble = ex.GetType().Name;
		}
	}
	/// <summary>
	/// Builds the activity line for a given-up operation from its payload and the index, without
	/// calling the server. The path comes from Target, then Path, then the synced path, then the
	/// remote path. Pin, Unpin and Download produce no line.
	/// </summary>
	private ActivityRecord? Describe(Operation operation)
	{
		WorkPayload payload = Read(operation);
		IndexedEntry indexedEntry = ((!operation.EntryId.HasValue) ? null : _index.Find(operation.EntryId.Value));
		string path = payload.Target ?? payload.Path ?? indexedEntry?.SyncedPath ?? indexedEntry?.RemotePath;
		if (string.IsNullOrEmpty(path))
		{
			return null;
		}
		ActivityKind? activityKind = operation.Kind switch
		{
			OperationKind.Upload => (!(indexedEntry?.KnownToDisk == true)) ? ActivityKind.Added : ActivityKind.Updated, 
			OperationKind.CreateFolder => ActivityKind.FolderMade, 
			OperationKind.Move => ActivityKind.Relocated, 
			OperationKind.Rename => ActivityKind.Renamed, 
			OperationKind.Trash => ActivityKind.Trashed, 
			_ => null, 
		};
		if (!activityKind.HasValue)
		{
			return null;
		}
		long? size = ((indexedEntry != null && indexedEntry.Kind == EntryKind.File) ? new long?(indexedEntry!.Size) : null);
		return Line(activityKind.Value, operation.EntryId, path, size);
	}
	/// <summary>
	/// Direction is Upload for every kind built here, trash and move included; Name is the last
	/// path segment from Split.
	/// </summary>
	private ActivityRecord Line(ActivityKind kind, Guid? entryId, string path, long? size)
	{
		return new ActivityRecord
		{
			At = _now(),
			Direction = ActivityDirection.Upload,
			Kind = kind,
			EntryId = entryId,
			Name = Split(path).Item2,
			Path = path,
			Size = size
		};
	}
	/// <summary>
	/// Returns null, meaning done, when there is no path or the path is missing or a directory.
	/// Content not on disk is either superseded (done) or deferred as not_on_disk. A server-side
	/// change is deferred as remote_changed, and an unknown parent is deferred by FolderAt.
	/// </summary>
	private async Task<ActivityRecord?> UploadAsync(Operation operation, CancellationToken cancellationToken)
	{
		IndexedEntry indexedEntry = ((!operation.EntryId.HasValue) ? null : _index.Find(operation.EntryId.Value));
		string path = Read(operation).Path ?? indexedEntry?.SyncedPath ?? indexedEntry?.RemotePath;
		if (string.IsNullOrEmpty(path))
		{
			return null;
		}
		DiskItem diskItem = _scanner.Inspect(path);
		if (diskItem == null || diskItem.IsDirectory)
		{
			return null;
		}
		if (!diskItem.OnDisk)
		{
			if (Superseded(operation, diskItem, path))
			{
				return null;
			}
			throw new DeferredException("not_on_disk");
		}
		if (UploadBase.Superseded(indexedEntry))
		{
			throw new DeferredException("remote_changed");
		}
		var (parentPath, name) = Split(path);
		IndexedEntry parent = FolderAt(parentPath);
		UploadOutcome outcome;
		// The stream is closed before the ticket, and both are closed before Settle. The session
		// callback stores the upload id on the operation, so a later attempt hands the same id
		// back to SendFileAsync.
		using (TransferTicket? ticket = _board?.Start(TransferDirection.Upload, name, path, diskItem.Size))
		{
			await using FileStream source = Open(path);
			outcome = await _uploader.SendFileAsync(source, parent.EntryId, name, diskItem.Size, diskItem.MTime, UploadBase.Of(indexedEntry), operation.UploadId, delegate(Guid session)
			{
				_work.SetUploadId(operation.Id, session);
				return Task.CompletedTask;
			}, ticket, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
		}
		// The disk item read above is passed in so Settle does not inspect the path again; size
		// and mtime come from disk, ids and revision from the upload outcome.
		Settle(indexedEntry, new DriveEntry
		{
			Id = outcome.EntryId,
			ParentId = parent.EntryId,
			Kind = EntryKind.File,
			Name = name,
			Size = diskItem.Size,
			MTime = diskItem.MTime,
			Revision = outcome.Revision,
			CurrentVersionId = outcome.VersionId
		}, path, outcome.ContentHash, diskItem);
		// When the old entry was no longer alive remotely and the upload created a different
		// entry, the old one is dropped so the index does not keep both.
		if (indexedEntry != null && !indexedEntry.RemoteAlive && indexedEntry.EntryId != outcome.EntryId)
		{
			_index.Forget(indexedEntry.EntryId);
		}
		return Line((indexedEntry != null && indexedEntry.KnownToDisk) ? ActivityKind.Updated : ActivityKind.Added, outcome.EntryId, path, diskItem.Size);
	}
	/// <summary>
	/// Does nothing unless the path is still a directory. A 409 from the server raises FeedStale
	/// and completes the operation as nothing to do instead of failing it.
	/// </summary>
	private async Task<ActivityRecord?> MakeFolderAsync(Operation operation, CancellationToken cancellationToken)
	{
		string path = Read(operation).Path;
		DiskItem diskItem;
		string parentPath;
		string name;
		IndexedEntry parent;
		DriveEntry mirror;
		if (string.IsNullOrEmpty(path) || (diskItem = _scanner.Inspect(path)) == null || !diskItem.IsDirectory)
		{
			return null;
		}
		(parentPath, name) = Split(path);
		parent = FolderAt(parentPath);
		try
		{
			mirror = await _client.CreateFolderAsync(parent.EntryId, name, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
		}
		catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.Conflict)
		{
			FeedStale?.Invoke(this, EventArgs.Empty);
			return null;
		}
		// No previous entry, so Settle writes a new one and Adopt claims the folder with its new
		// identity.
		Settle(null, mirror, path, null);
		return Line(ActivityKind.FolderMade, mirror.Id, path, null);
	}
	/// <summary>
	/// Returns null when the entry or target is unknown. It also returns null when nothing occupies
	/// the target and the entry still sits at its agreed path, because the local move has been
	/// undone.
	/// </summary>
	private async Task<ActivityRecord?> MoveAsync(Operation operation, CancellationToken cancellationToken)
	{
		if (operation.EntryId is not Guid id || _index.Find(id) is not IndexedEntry entry)
		{
			return null;
		}
		string target = Read(operation).Target;
		if (string.IsNullOrEmpty(target))
		{
			return null;
		}
		if (!_scanner.Occupied(target) && StillAtAgreedPath(entry))
		{
			return null;
		}
		var (parentPath, name) = Split(target);
		IndexedEntry parent = FolderAt(parentPath);
		Guid targetParentId = parent.EntryId;
		Guid? parentId = entry.ParentId;
		// Example: an entry under parent A named x, moved to a target in A named y, changes only
		// the name; UpdateEntryAsync gets y and a null parent. An entry with no parent always
		// counts as moved.
		bool parentChanged = !parentId.HasValue || targetParentId != parentId.GetValueOrDefault();
		bool nameChanged = !string.Equals(name, entry.Name, StringComparison.Ordinal);
		// The server already matches the target, so only the local path is recorded; claim false
		// marks the item in sync instead of claiming it again.
		if (!parentChanged && !nameChanged)
		{
			Settle(entry, Mirror(entry), target, entry.ContentHash, null, claim: false);
			MovedHere.Agree(_index, entry, target);
			return null;
		}
		DriveEntry fresh = await _client.UpdateEntryAsync(id, entry.Revision, nameChanged ? name : null, parentChanged ? new Guid?(parent.EntryId) : null, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
		Settle(entry, fresh, target, entry.ContentHash, null, claim: false);
		MovedHere.Agree(_index, entry, target);
		// Reported as Relocated whenever the parent changed, even if the name changed too.
		return Line(parentChanged ? ActivityKind.Relocated : ActivityKind.Renamed, id, target, (entry.Kind == EntryKind.File) ? new long?(entry.Size) : null);
	}
	/// <summary>
	/// If the entry is still at its agreed path, the item is back and nothing is trashed; a Pending
	/// or Retrying state is just reset to Synced. A 404 from the server is taken as already gone,
	/// but only a successful trash releases the recycled copy.
	/// </summary>
	private async Task<ActivityRecord?> TrashAsync(Operation operation, CancellationToken cancellationToken)
	{
		if (operation.EntryId is not Guid id || _index.Find(id) is not IndexedEntry entry)
		{
			return null;
		}
		if (StillAtAgreedPath(entry))
		{
			SyncState syncState = entry.SyncState;
			if (syncState == SyncState.Pending || syncState == SyncState.Retrying)
			{
				_index.SetSyncState(id, SyncState.Synced, null);
			}
			return null;
		}
		try
		{
			await _client.TrashEntryAsync(id, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
			_recycled?.Release(entry, _index);
		}
		catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
		{
		}
		_index.MarkRemoteGone(id, RemoteState.Trashed);
		_index.Forget(id);
		// The path comes from the entry object read before Forget, falling back to the remote path
		// and then the bare name.
		return Line(ActivityKind.Trashed, id, entry.SyncedPath ?? (entry.RemotePath ?? entry.Name), (entry.Kind == EntryKind.File) ? new long?(entry.Size) : null);
	}
	/// <summary>
	/// True only when the synced path is occupied by the same item: its placeholder identity
	/// matches the entry id, or, for a file with no placeholder identity, the local file id
	/// matches. IO, access and COM errors count as not there.
	/// </summary>
	private bool StillAtAgreedPath(IndexedEntry entry)
	{
		string syncedPath = entry.SyncedPath;
		if (syncedPath == null || !(syncedPath.Length > 0) || !_scanner.Occupied(syncedPath))
		{
			return false;
		}
		try
		{
			FileIdentity? footprint = _placeholders?.IdentityOf(syncedPath);
			if (footprint.HasValue)
			{
				return footprint.GetValueOrDefault().EntryId == entry.EntryId;
			}
			if (entry.Kind == EntryKind.File && entry.LocalFileId != null)
			{
				return string.Equals(_scanner.IdentityOf(syncedPath), entry.LocalFileId, StringComparison.Ordinal);
			}
			return false;
		}
		catch (Exception error) when (error is IOException || error is UnauthorizedAccessException || error is COMException)
		{
			return false;
		}
	}
	/// <summary>
	/// An unknown entry is skipped; an entry with no path is deferred as path_unknown. The
	/// placeholder pin is set before the index pin state.
	/// </summary>
	private void Pin(Operation operation, PinState state)
	{
		if (!operation.EntryId.HasValue || (!(_index.Find(operation.EntryId.Value) is IndexedEntry indexedEntry)))
		{
			return;
		}
		string path = indexedEntry.SyncedPath ?? indexedEntry.RemotePath;
		if (path == null || path.Length <= 0)
		{
			throw new DeferredException("path_unknown");
		}
		_placeholders?.SetPin(path, state, indexedEntry.Kind == EntryKind.Folder);
		_index.SetPinState(operation.EntryId.Value, state);
	}
	/// <summary>
	/// Writes the server's view into the index while keeping the local fields from the previous
	/// entry; the hash is the new one or else the previous one. MarkSynced then takes mtime and
	/// size from the disk item when there is one (no size for directories), else from the previous
	/// entry. Adopt runs last.
	/// </summary>
	private void Settle(IndexedEntry? previous, DriveEntry fresh, string diskPath, string contentHash, DiskItem? observed = null, bool claim = true)
	{
		DiskItem onDisk = observed ?? _scanner.Inspect(diskPath);
		string hash = contentHash ?? previous?.ContentHash;
		_index.Put(new IndexedEntry
		{
			EntryId = fresh.Id,
			ParentId = fresh.ParentId,
			Name = fresh.Name,
			Kind = fresh.Kind,
			Revision = fresh.Revision,
			VersionId = (fresh.CurrentVersionId ?? previous?.VersionId),
			ContentHash = hash,
			Size = fresh.Size,
			RemoteMTime = fresh.MTime,
			RemoteState = ((!fresh.TrashedAt.HasValue) ? RemoteState.Present : RemoteState.Trashed),
			SyncedRevision = previous?.SyncedRevision,
			SyncedHash = previous?.SyncedHash,
			SyncedPath = previous?.SyncedPath,
			LocalFileId = previous?.LocalFileId,
			LocalMTime = previous?.LocalMTime,
			LocalSize = previous?.LocalSize,
			PinState = (previous?.PinState ?? default),
			SyncState = SyncState.Synced
		});
		_index.RepairPaths(new[] { fresh.Id });
		_index.MarkSynced(fresh.Id, fresh.Revision, hash, diskPath, previous?.LocalFileId ?? _scanner.IdentityOf(diskPath), ((onDisk != null) ? new DateTimeOffset?(onDisk!.MTime) : previous?.LocalMTime), ((onDisk != null && !onDisk!.IsDirectory) ? new long?(onDisk!.Size) : previous?.LocalSize));
		Adopt(fresh, diskPath, claim);
	}
	/// <summary>
	/// Placeholder failures are ignored because the index is already updated. After the item, its
	/// parent folder is marked in sync; a top-level item marks the root instead, but only with the
	/// native implementation.
	/// </summary>
	private void Adopt(DriveEntry fresh, string diskPath, bool claim)
	{
		if (_placeholders == null)
		{
			return;
		}
		try
		{
			if (claim)
			{
				// Guid.Empty stands in as the version when the server reported none.
				_placeholders!.Claim(diskPath, new FileIdentity(fresh.Id, fresh.CurrentVersionId ?? Guid.Empty));
			}
			else
			{
				_placeholders!.SetInSync(diskPath, inSync: true);
			}
		}
		catch (Exception error) when (error is COMException || error is IOException || error is UnauthorizedAccessException)
		{
		}
		try
		{
			string parentPath = IndexPaths.Parent(diskPath);
			if (parentPath != null && parentPath.Length > 0)
			{
				_placeholders!.SetInSync(parentPath, inSync: true);
			}
			else if (_placeholders is PlaceholdersNative { } placeholdersNative)
			{
				placeholdersNative.SetRootInSync();
			}
		}
		catch (Exception error) when (error is COMException || error is IOException || error is UnauthorizedAccessException)
		{
		}
	}
	/// <summary>
	/// Rebuilds a DriveEntry from the index fields, so Settle rewrites what the index already holds
	/// when a move changed nothing.
	/// </summary>
	private static DriveEntry Mirror(IndexedEntry entry)
	{
		return new DriveEntry
		{
			Id = entry.EntryId,
			ParentId = entry.ParentId,
			Kind = entry.Kind,
			Name = entry.Name,
			Size = entry.Size,
			MTime = entry.RemoteMTime,
			Revision = entry.Revision,
			CurrentVersionId = entry.VersionId
		};
	}
	/// <summary>
	/// Looks by synced path, then by remote path. Anything not a live root or folder throws
	/// parent_unknown, which defers the operation.
	/// </summary>
	private IndexedEntry FolderAt(string relativePath)
	{
		IndexedEntry indexedEntry = _index.FindBySyncedPath(relativePath) ?? _index.FindByRemotePath(relativePath);
		if (indexedEntry == null || !(indexedEntry.Kind == EntryKind.Root || indexedEntry.Kind == EntryKind.Folder) || !indexedEntry.RemoteAlive)
		{
			throw new DeferredException(ParentUnknown);
		}
		return indexedEntry;
	}
	/// <summary>
	/// Splits at the last backslash: "Docs\\a\\b.txt" gives ("Docs\\a", "b.txt"), and "b.txt" gives
	/// ("", "b.txt").
	/// </summary>
	private static (string Parent, string Name) Split(string relativePath)
	{
		int cut = relativePath.LastIndexOf('\\');
		if (cut >= 0)
		{
			return (Parent: relativePath.Substring(0, cut), Name: relativePath.Substring(cut + 1));
		}
		return (Parent: string.Empty, Name: relativePath);
	}
	/// <summary>
	/// Sharing read-write and delete lets local programs keep writing, renaming or deleting the
	/// file while it is read for upload.
	/// </summary>
	private FileStream Open(string relativePath)
	{
		return new FileStream(LongPath.Under(_scanner.Root, relativePath), new FileStreamOptions
		{
			Mode = FileMode.Open,
			Access = FileAccess.Read,
			Share = FileShare.ReadWrite | FileShare.Delete,
			Options = FileOptions.Asynchronous | FileOptions.SequentialScan
		});
	}
	/// <summary>
	/// A payload that is null or not valid JSON gives an empty WorkPayload; callers then fall back
	/// to index paths or return null as nothing to do.
	/// </summary>
	private static WorkPayload Read(Operation operation)
	{
		try
		{
			return JsonSerializer.Deserialize<WorkPayload>(operation.Payload, WorkJson.Default.WorkPayload) ?? new WorkPayload();
		}
		catch (JsonException)
		{
			return new WorkPayload();
		}
	}
	/// <summary>
	/// No due time gives Quiet, a future time is capped at Quiet, and a past one gives zero.
	/// Example: due in 12 minutes waits 5 minutes; due 2 seconds ago loops at once.
	/// </summary>
	private TimeSpan Until(DateTimeOffset? due)
	{
		if (!due.HasValue)
		{
			return Quiet;
		}
		TimeSpan left = due.Value - _now();
		if (left >= TimeSpan.Zero)
		{
			return (left <= Quiet) ? left : Quiet;
		}
		return TimeSpan.Zero;
	}
	/// <summary>
	/// Returns the failure code and the flags for Fail and FeedStale. Order matters:
	/// HttpIOException derives from IOException, so it must come before the IOException arms. Only
	/// content_changed and upload_closed are not definitive. An OperationCanceledException that
	/// reaches here is not the caller's and counts as a network timeout.
	/// </summary>
	internal static (string Code, bool Definitive, bool IsStale, bool IsNetwork) Classify(Exception e)
	{
		return e switch
		{
			DeferredException deferredException => (deferredException.Code, true, false, deferredException.Code == ParentUnknown), 
			ContentChangedException _ => ("content_changed", false, false, false), 
			UploadClosedException _ => ("upload_closed", false, false, false), 
			ResyncRequiredException _ => ("resync_required", true, true, false), 
			CatalogRestoredException _ => ("restored", true, true, false), 
			AccountStateException accountStateException => (accountStateException.State, true, false, accountStateException.State == StorageNotReady), 
			SignedOutException _ => (SignedOut, true, false, false), 
			FinishPendingException _ => ("finish_pending", true, false, true), 
			HttpRequestException ex => (Named(ex.StatusCode), true, Stale(ex.StatusCode), Passing(ex.StatusCode)), 
			UnauthorizedAccessException _ => ("access_denied", true, false, false), 
			HttpIOException _ => ("unreachable", true, false, true), 
			IOException io when InUse(io) => ("file_in_use", true, false, true), 
			IOException _ => ("read_error", true, false, false), 
			OperationCanceledException _ => ("timeout", true, false, true), 
			JsonException _ => ("unreachable", true, false, true), 
			_ => (e.GetType().Name, true, false, false), 
		};
	}
	/// <summary>
	/// File in use means a sharing or lock violation HResult, as defined by DiskWriter.
	/// </summary>
	private static bool InUse(IOException e)
	{
		return e.HResult switch
		{
			DiskWriter.SharingViolation => true, 
			DiskWriter.LockViolation => true, 
			_ => false, 
		};
	}
	/// <summary>
	/// 404, 409 and 412 mean the local catalog no longer matches the server, so the feed must be
	/// read again.
	/// </summary>
	private static bool Stale(HttpStatusCode? status)
	{
		return status is HttpStatusCode.NotFound or HttpStatusCode.Conflict or HttpStatusCode.PreconditionFailed;
	}
	/// <summary>
	/// 408, 429, 502, 503 and 504 are treated as network-like failures.
	/// </summary>
	private static bool Passing(HttpStatusCode? status)
	{
		return status is HttpStatusCode.RequestTimeout or HttpStatusCode.TooManyRequests or HttpStatusCode.BadGateway or HttpStatusCode.ServiceUnavailable or HttpStatusCode.GatewayTimeout;
	}
	/// <summary>
	/// No status means the request got no response; unlisted statuses become "server_" plus the
	/// number, for example 500 gives "server_500".
	/// </summary>
	private static string Named(HttpStatusCode? status)
	{
		if (!status.HasValue)
		{
			return "unreachable";
		}
		return status.GetValueOrDefault() switch
		{
			HttpStatusCode.PreconditionFailed => "stale", 
			HttpStatusCode.NotFound => "not_found", 
			HttpStatusCode.Conflict => "name_taken", 
			HttpStatusCode.Forbidden => "forbidden", 
			HttpStatusCode.RequestEntityTooLarge => "too_large", 
			_ => "server_" + ((int)status.Value).ToString(CultureInfo.InvariantCulture), 
		};
	}
}
