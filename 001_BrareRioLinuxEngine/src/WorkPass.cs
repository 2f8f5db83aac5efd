namespace BrareRio.Linux.Engine;

/// How one pass over the pending work went: still pending, asking again next time, and given up on until someone says otherwise. The counts the loop reports once there is something to say, and what the rpc's idle line shows when there is not.
public readonly record struct WorkPass
{
    public int Carried { get; init; }
    public int Retrying { get; init; }
    public int GivenUp { get; init; }

    /// <summary>
    /// 3 carried, 1 retrying and 2 given up make a Total of 6.
    /// </summary>
    public int Total => Carried + Retrying + GivenUp;
}
