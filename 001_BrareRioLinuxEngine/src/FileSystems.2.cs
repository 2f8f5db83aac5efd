using System.Runtime.InteropServices;

namespace BrareRio.Linux.Engine;

/// <summary>The libc calls the filesystem questions are answered with.</summary>
public static partial class FileSystems
{
    /// <summary>statfs(2): the filesystem the path lives on, written into <paramref name="buf"/>.</summary>
    [DllImport("libc", ExactSpelling = true)]
    private static extern int statfs(string path, ref byte buf);

    /// <summary>statx(2): the path's status, written into <paramref name="buf"/>.</summary>
    [DllImport("libc", ExactSpelling = true)]
    private static extern int statx(int dirfd, string path, int flags, uint mask, ref byte buf);

    /// <summary>realpath(3): with a null <paramref name="resolved"/>, a buffer it allocates.</summary>
    [DllImport("libc", ExactSpelling = true)]
    private static extern nint realpath(string path, nint resolved);
}
