using System.IO;
using BrareRio.Core.Engine;

namespace BrareRio.Linux.Engine
{
    /// <summary>The paths a burst of changes touched.</summary>
    public sealed class PathsChangedEventArgs(IReadOnlySet<string> paths) : EventArgs
    {
        /// <summary>Relative sync paths (backslash-separated, the index's basis), excluded ones already out.</summary>
        public IReadOnlySet<string> Paths => paths;
    }

    /// <summary>
    /// Watches the sync root and reports the changed paths once changes have gone quiet;
    /// excluded names are left out, and a watcher error is reported as an overflow.
    /// </summary>
    public sealed class DiskWatcher : IDisposable
    {
        /// <summary>The watcher's internal buffer size, 64 KB.</summary>
        public const int BufferSize = 64 * 1024;

        private readonly FileSystemWatcher _watcher;
        private readonly DiskScanner _scanner;
        private readonly SyncExclusions _exclusions;
        private readonly TimeSpan _quietFor;
        private readonly ITimer _timer;
        private bool _disposed;
        private readonly System.Threading.Lock _gate = new();
        private readonly HashSet<string> _pending = new(StringComparer.Ordinal);

        /// <param name="quietFor">Null is two seconds.</param>
        /// <param name="clock">The seam the quiet timer reads through; null is the system clock.</param>
        public DiskWatcher(DiskScanner scanner, SyncExclusions? exclusions = null, TimeSpan? quietFor = null, TimeProvider? clock = null)
        {
            ArgumentNullException.ThrowIfNull(scanner);
            _scanner = scanner;
            _exclusions = exclusions ?? new SyncExclusions();
            _quietFor = quietFor ?? TimeSpan.FromSeconds(2);
            // The timer starts disarmed; only a remembered change arms it.
            _timer = (clock ?? TimeProvider.System).CreateTimer(_ => Flush(), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            _watcher = new FileSystemWatcher(scanner.Root)
            {
                IncludeSubdirectories = true,
                InternalBufferSize = BufferSize,
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Attributes
                    | NotifyFilters.Size | NotifyFilters.LastWrite,
            };
            _watcher.Created += OnChanged;
            _watcher.Changed += OnChanged;
            _watcher.Deleted += OnChanged;
            _watcher.Renamed += OnRenamed;
            _watcher.Error += OnError;
        }

        /// <summary>Fires with the changed paths once the quiet period has passed.</summary>
        public event EventHandler<PathsChangedEventArgs>? Changed;

        /// <summary>The watcher reported an error, such as a buffer overflow; events may have been lost and a scan is due.</summary>
        public event EventHandler? Overflowed;

        /// <summary>
        /// No change is reported until Start is called.
        /// </summary>
        public void Start() => _watcher.EnableRaisingEvents = true;
        public void Stop() => _watcher.EnableRaisingEvents = false;

        public void Dispose()
        {
            // A second Dispose does nothing.
            if (_disposed) return;
            _disposed = true;
            _watcher.Dispose();
            _timer.Dispose();
        }

        private void OnChanged(object sender, FileSystemEventArgs args) => Remember(args.FullPath);

        private void OnRenamed(object sender, RenamedEventArgs args)
        {
            // Both names are kept so the old path's removal and the new path's arrival are each
            // reported.
            Remember(args.OldFullPath);
            Remember(args.FullPath);
        }

        private void OnError(object sender, ErrorEventArgs args) => Overflowed?.Invoke(this, EventArgs.Empty);

        private void Remember(string fullPath)
        {
            var relative = _scanner.Relativise(fullPath);
            // The root itself, paths outside it, unsupported names and excluded paths never enter
            // a batch.
            if (relative is null or "" || _exclusions.ExcludesPath(relative)) return;
            lock (_gate)
            {
                _pending.Add(relative);
                // Each change pushes the deadline back, so with the default two seconds a steady
                // stream flushes only after two quiet seconds.
                _timer.Change(_quietFor, Timeout.InfiniteTimeSpan);
            }
        }

        private void Flush()
        {
            HashSet<string> ready;
            lock (_gate)
            {
                // A timer firing with nothing pending raises no event.
                if (_pending.Count == 0) return;
                // The batch is copied and cleared under the lock and raised outside it, so changes
                // arriving during the handler start the next batch.
                ready = new HashSet<string>(_pending, StringComparer.Ordinal);
                _pending.Clear();
            }
            Changed?.Invoke(this, new PathsChangedEventArgs(ready));
        }
    }
}
