namespace BrareRio.Linux.Engine.FullCopy;

/// <summary>What <see cref="ConfinedRoot.Remove"/> found at the path.</summary>
public enum Removal
{
    /// <summary>The file, link or empty folder is gone.</summary>
    Removed,

    /// <summary>Nothing was there.</summary>
    Absent,

    /// <summary>A folder that still holds something: it stays.</summary>
    NotEmpty,
}

/// <summary>Where <see cref="CopyRemoval.Remove"/> left an unchecked folder.</summary>
public enum RemovalState
{
    /// <summary>Nothing of it is left on the disk.</summary>
    Done,

    /// <summary>Something still holds it: a later pass tries again.</summary>
    Waiting,
}
