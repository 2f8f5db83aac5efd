using System.Globalization;
using System.Runtime.InteropServices;

namespace BrareRio.Linux.Engine;

/// <summary>
/// A file's identity that survives renames and moves on the same filesystem: its device and
/// inode, from statx(2), as 32 hex digits (device, then inode, 16 each). An inode the
/// filesystem does not give reads as sixteen zeros.
/// </summary>
public static class WindowsFileId
{
    /// <summary>The identity of what is at the path, links not followed; null when it cannot be read.</summary>
    public static string? Read(string fullPath)
    {
        ArgumentException.ThrowIfNullOrEmpty(fullPath);
        Span<byte> buffer = stackalloc byte[256]; // >= sizeof(struct statx)
        // AT_FDCWD, AT_SYMLINK_NOFOLLOW, STATX_INO.
        if (statx(-100, fullPath, 0x100, 0x100u, ref MemoryMarshal.GetReference(buffer)) != 0) return null;
        // stx_mask @0, stx_ino @32, stx_dev_major @136, stx_dev_minor @140.
        var inode = (MemoryMarshal.Read<uint>(buffer) & 0x100u) != 0 ? MemoryMarshal.Read<ulong>(buffer[32..]) : 0UL;
        var device = (ulong)MemoryMarshal.Read<uint>(buffer[136..]) << 32 | MemoryMarshal.Read<uint>(buffer[140..]);
        return device.ToString("x16", CultureInfo.InvariantCulture) + inode.ToString("x16", CultureInfo.InvariantCulture);
    }

    [DllImport("libc", ExactSpelling = true)]
    private static extern int statx(int dirfd, string path, int flags, uint mask, ref byte buffer);
}
