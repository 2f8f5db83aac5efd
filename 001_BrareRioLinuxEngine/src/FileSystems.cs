using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace BrareRio.Linux.Engine;

/// <summary>
///     Which filesystem a path lives on, and the identity format a drive there
///     can rely on: filesystems that keep the drive's identities between
///     machines as written, and the ones that don't.
/// </summary>
public static partial class FileSystems
{
    /// <summary>free(3) — releases realpath's freshly allocated result.</summary>
    [DllImport("libc", ExactSpelling = true)]
    private static extern void free(nint pointer);

    /// <summary>statfs(2) — the filesystem of a path, into a buffer as large as struct statfs.</summary>
    [DllImport("libc", ExactSpelling = true)]
    private static extern int statfs([MarshalAs(UnmanagedType.LPUTF8Str)] string path, ref byte buf);

    /// <summary>statx(2) — a path's status relative to a directory descriptor.</summary>
    [DllImport("libc", ExactSpelling = true)]
    private static extern int statx(int dirfd, string path, int flags, uint mask, ref byte buf);

    /// <summary>realpath(3) — with a null buffer, the result is allocated and freed with free.</summary>
    [DllImport("libc", ExactSpelling = true)]
    private static extern nint realpath([MarshalAs(UnmanagedType.LPUTF8Str)] string path, nint resolved);

    /// <summary>The kind of filesystem the path lives on: "ext4", "btrfs",
    /// "vfat", "fuse", a <c>0x…</c> code for what the table doesn't name, or
    /// null when there is none to answer.</summary>
    public static string? KindOf(string path)
    {
        // The buffer only has to cover the statfs result; nothing past the type field is read.
        Span<byte> buf = stackalloc byte[256]; // >= sizeof(struct statfs)
        if (statfs(path, ref MemoryMarshal.GetReference(buf)) != 0) return null;
        // Only the low 32 bits are kept, so a type that arrives sign-extended into the upper half
        // still matches the 32-bit values in the table.
        var type = (ulong)MemoryMarshal.Read<long>(buf) & 0xFFFFFFFFUL;
        // An unnamed type comes back as "0x…". KeepsIdentities rejects it and IsRemote doesn't
        // count it as remote, so Judge answers not_supported_fs for it.
        return type switch
        {
            0xEF53 => "ext4",      // ext2/3/4 all answer the same magic
            0x9123683E => "btrfs",
            0x58465342 => "xfs",
            0xF2F52010 => "f2fs",
            0xCA451A4E => "bcachefs",   // its own magic, not the ext family's
            0x2FC12FC1 => "zfs",
            0x01021994 => "tmpfs",
            0x794C7630 => "overlayfs",
            0x6969 => "nfs",
            0xFF534D42 => "cifs",
            0xFE534D42 => "smb2",
            0x65735546 => "fuse",
            0x4D44 => "vfat",      // FAT12/16/32
            0x2011BAB0 => "exfat",
            0x7366746E => "ntfs3",      // the in-kernel driver
            0x5346544E => "ntfs",
            0x01021997 => "9p",
            _ => $"0x{type:x}",    // a filesystem the table doesn't name
        };
    }

    /// <summary>
    ///     What a drive's identities rest on: inode and birth time kept
    ///     as written, names compared verbatim — no fold, NFC and NFD are
    ///     different names. Only local Unix filesystems qualify; nfs, cifs, smb2,
    ///     vfat, exfat, ntfs, ntfs3 and fuse stay out.
    /// </summary>
    public static bool KeepsIdentities(string? kind) => kind switch
    {
        "ext4" or "f2fs" or "btrfs" or "tmpfs" or "xfs" or "zfs" or "bcachefs" => true,
        _ => false,
    };

    /// <summary>Whether the filesystem is on another machine: the network
    /// filesystems, and fuse, which covers sshfs and similar mounts.</summary>
    public static bool IsRemote(string? kind) => kind switch
    {
        "nfs" or "cifs" or "smb2" or "9p" => true,
        _ => kind == "fuse",   // sshfs and every gvfs/rclone mount
    };

    /// <summary>
    ///     The path's device as a major:minor pair in lowercase hex without zero
    ///     padding, or null when there is no path to ask about.
    /// </summary>
    public static string? DeviceOf(string path)
    {
        var number = DeviceNumberOf(path);
        if (number is null) return null;
        var raw = number.Value;
        // Major 8, minor 1 gives "8:1". Major 259, minor 0 gives "103:0".
        return $"{raw >> 32:x}:{raw & 0xFFFFFFFFUL:x}";
    }

    /// <summary>
    ///     The path's device number — the major in the high 32 bits, the minor
    ///     in the low ones — without following a final symbolic link, or null
    ///     when the path can't be asked about.
    /// </summary>
    public static ulong? DeviceNumberOf(string path)
    {
        Span<byte> buffer = stackalloc byte[256]; // >= sizeof(struct statx)
        // AT_FDCWD, AT_SYMLINK_NOFOLLOW, no extra fields asked for.
        if (statx(-100, path, 0x100, 0u, ref MemoryMarshal.GetReference(buffer)) != 0) return null;
        // stx_dev_major @136, stx_dev_minor @140.
        var major = MemoryMarshal.Read<uint>(buffer.Slice(136));
        var minor = MemoryMarshal.Read<uint>(buffer.Slice(140));
        // The major goes in the high 32 bits, which DeviceOf splits apart again.
        return (ulong)major << 32 | minor;
    }

    /// <summary>The path's symlinks resolved, or null when there's nothing to
    /// resolve (the path doesn't exist) or the kernel says back nothing.</summary>
    public static string? RealPath(string path)
    {
        ArgumentException.ThrowIfNullOrEmpty(path);
        // With a null buffer, realpath allocates the result itself. That result has to be released
        // with libc free.
        var at = realpath(path, nint.Zero);
        if (at == nint.Zero) return null;
        try
        {
            // The string is copied out before the finally frees the native buffer, so this order
            // must stay.
            return Marshal.PtrToStringUTF8(at);
        }
        finally
        {
            free(at);
        }
    }

    /// <summary>
    ///     The mount point <paramref name="path" /> lives under, judged on the
    ///     real path: the longest mountinfo entry naming the path itself or one
    ///     of its parents, read afresh on every query. Null when there
    ///     is no path to ask about.
    /// </summary>
    public static string? MountPointOf(string path)
    {
        // Mountinfo lists resolved mount points, so the comparison uses the real path. A link into
        // another mount is then judged by where it leads.
        var real = RealPath(path);
        if (real is null) return null;
        try
        {
            string? best = null;
            foreach (var line in File.ReadLines("/proc/self/mountinfo"))
            {
                // id, id, maj:min, root, mountpoint, opts…
                var fields = line.Split(' ');
                // Lines too short to carry a mount point are skipped rather than failing the
                // query.
                if (fields.Length < 5) continue;
                var point = Unescape(fields[4]);
                // Adding "/" to the prefix keeps "/mnt/ab" from counting as under "/mnt/a". The
                // root "/" matches every path.
                if (point != "/" && real != point
                    && !real.StartsWith(point + "/", StringComparison.Ordinal)) continue;
                // The longest match wins. For "/home/a", both "/" and "/home" match, and "/home"
                // is returned.
                if (best is null || point.Length > best.Length) best = point;
            }
            return best;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            // When mountinfo can't be read there is no mount point. Probe then takes the free
            // space from the probed folder and doesn't treat it as detachable.
            return null;
        }
    }

    /// <summary>Undoes the kernel's octal escaping of special characters in
    /// mountinfo fields.</summary>
    private static string Unescape(string field) =>
        field.Replace("\\040", " ", StringComparison.Ordinal)
             .Replace("\\011", "\t", StringComparison.Ordinal)
             .Replace("\\012", "\n", StringComparison.Ordinal)
             .Replace("\\134", "\\", StringComparison.Ordinal);
}
