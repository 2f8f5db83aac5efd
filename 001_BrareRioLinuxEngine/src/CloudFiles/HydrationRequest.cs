using System;

namespace BrareRio.Linux.Engine.CloudFiles;

public sealed record HydrationRequest {
    public required TransferHandle Handle {get;init;}

    public required FileIdentity Identity {get;init;}

    public required long Offset {get;init;}

    public required long Length {get;init;}

    public required long FileSize {get;init;}

    /// <summary>
    /// Not required, so it stays zero when an initializer leaves it out.
    /// </summary>
    public long OptionalOffset {get;init;}

    public long OptionalLength {get;init;}
}

/// <summary>
/// The exact range FUSE owes a waiter against a measured disk, and the
/// aligned window read to answer it.
/// </summary>
public sealed record HydrationPlan(
    long Start,
    long Owed,
    long Length) {
    /// <summary>
    /// Exclusive end of the owed range: Start 4096 with Owed 100 gives 4196.
    /// </summary>
    public long OwedEnd => Start + Owed;

    /// <summary>
    /// Exclusive end of the window that is read.
    /// </summary>
    public long End => Start + Length;
}

/// <summary>
/// What servicing a <see cref="HydrationRequest"/> produced.
/// </summary>
public sealed record HydrationOutcome(
    long BytesServed,
    int Status) {
    /// <summary>
    /// Any nonzero Status counts as failure.
    /// </summary>
    public bool Succeeded => Status == 0;

    public long UnansweredOffset {get;init;}

    public long UnansweredLength {get;init;}

    public int Retries {get;init;}

    public TimeSpan Elapsed {get;init;}
}
