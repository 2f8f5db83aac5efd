namespace BrareRio.Linux.Engine.CloudFiles;

// One file's local copy: the bytes that arrived verified, as sorted, merged half-open
// ranges. A hole is anything else.
//
// Total is maintained rather than recomputed, so reading it costs nothing per range.
internal sealed class RangeSet
{
    public long Total { get; private set; }

    public RangeSet Copy()
    {
        var copy = new RangeSet();
        copy._ranges.AddRange(_ranges);
        copy.Total = Total;
        return copy;
    }

    public void AddAll(RangeSet other)
    {
        // Takes a snapshot first, so a.AddAll(a) does not change the list while it is being
        // walked.
        foreach (var r in other._ranges.ToArray()) Add(r.Start, r.End);
    }

    public void Add(long from, long to)
    {
        // An empty or reversed span adds nothing.
        if (to <= from) return;

        int i = 0;
        while (i < _ranges.Count && _ranges[i].End < from) i++;

        long start = from, end = to;
        while (i < _ranges.Count && _ranges[i].Start <= end)
        {
            start = Math.Min(start, _ranges[i].Start);
            end   = Math.Max(end, _ranges[i].End);
            // Each absorbed range's length comes off before the merged length is added, so Total
            // stays the sum of the stored lengths.
            Total -= _ranges[i].End - _ranges[i].Start;
            _ranges.RemoveAt(i);
        }
        _ranges.Insert(i, (start, end));
        Total += end - start;
    }

    public long Within(long from, long to)
    {
        long n = 0;
        foreach (var (s, e) in _ranges)
        {
            long a = Math.Max(s, from), b = Math.Min(e, to);
            if (b > a) n += b - a;
        }
        return n;
    }

    /// <summary>
    /// An empty span is always covered.
    /// </summary>
    public bool Covers(long from, long to) => to <= from || Within(from, to) == to - from;

    // The parts of [from, to) nothing covers, in order. Ranges are non-adjacent and
    // sorted, so one pass finds them all.
    public List<(long Start, long End)> Holes(long from, long to)
    {
        // With [2,4) and [6,8) stored, Holes(0,10) gives [0,2), [4,6) and [8,10).
        var holes = new List<(long Start, long End)>();
        long at = from;
        foreach (var (s, e) in _ranges)
        {
            if (e <= at) continue;
            if (s >= to) break;
            if (s > at) holes.Add((at, Math.Min(s, to)));
            at = Math.Max(at, e);
            if (at >= to) break;
        }
        if (at < to) holes.Add((at, to));
        return holes;
    }

    private readonly List<(long Start, long End)> _ranges = new();
}
