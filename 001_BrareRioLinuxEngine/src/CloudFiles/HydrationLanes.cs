namespace BrareRio.Linux.Engine.CloudFiles;

/// <summary>
/// The download lanes all hydrations share. The first lane of a fetch may wait for one, the
/// smallest fetch first and, between equals, the earliest; further lanes are only taken when one is
/// free at once and nobody is waiting.
/// </summary>
public sealed class HydrationLanes(int lanes)
{
    private readonly object _gate = new();
    private readonly List<Waiter> _queue = [];
    private int _free = lanes;

    /// <summary>What the smallest waiting fetch still owes; null when nobody waits.</summary>
    public long? SmallestQueued
    {
        get { lock (_gate) return _queue.Count == 0 ? null : _queue.Min(w => w.Size); }
    }

    /// <summary>A lane now if one is free and nobody waits, otherwise one in its turn.</summary>
    public Task<Lane> FirstAsync(CancellationToken cancellationToken, long size)
    {
        lock (_gate)
        {
            if (_free > 0 && _queue.Count == 0)
            {
                _free--;
                return Task.FromResult(new Lane(this));
            }

            var waiter = new Waiter(size);
            _queue.Add(waiter);
            // Runs at once, under the same (reentrant) lock, for a token already cancelled.
            waiter.Cancel = cancellationToken.Register(() =>
            {
                lock (_gate)
                {
                    if (_queue.Remove(waiter)) waiter.Done.TrySetCanceled(cancellationToken);
                }
            });
            return waiter.Done.Task;
        }
    }

    /// <summary>A lane only if one is free at once and nobody is waiting for it.</summary>
    public Lane? TryExtra()
    {
        lock (_gate)
        {
            if (_free == 0 || _queue.Count > 0) return null;
            _free--;
            return new Lane(this);
        }
    }

    /// <summary>A lane given back goes to the smallest waiter, or back to the pool.</summary>
    private void Return()
    {
        Waiter? next;
        lock (_gate)
        {
            next = _queue.MinBy(w => w.Size);
            if (next is null)
            {
                _free++;
                return;
            }

            _queue.Remove(next);
        }

        next.Cancel.Dispose();
        next.Done.TrySetResult(new Lane(this));
    }

    /// <summary>One lane held: disposing it gives it back, once.</summary>
    public sealed class Lane : IDisposable
    {
        private HydrationLanes? _owner;

        internal Lane(HydrationLanes owner) => _owner = owner;

        public void Dispose() => Interlocked.Exchange(ref _owner, null)?.Return();
    }

    private sealed class Waiter(long size)
    {
        public long Size { get; } = size;
        public TaskCompletionSource<Lane> Done { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
        public CancellationTokenRegistration Cancel { get; set; }
    }
}
