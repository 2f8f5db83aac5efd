namespace BrareRio.Linux.Engine.Backups;

using System.Globalization;

/// <summary>
/// The native questions about a folder: what it is, where it really lives, and what
/// makes it the same folder when it is moved or renamed.
/// </summary>
internal static class BackupNative
{
    /// <summary>
    /// Where <paramref name="path"/> really points, case and links resolved. The
    /// canonical form <see cref="BackupPaths.Canonical"/> stores. Null when the path
    /// has no final form.
    /// </summary>
    public static string? FinalPath(string path) => FileSystems.RealPath(path);

    /// <summary>The path as it is given back to the OS; unchanged here.</summary>
    internal static string Plain(string final) => final;

    /// <summary>
    /// What identifies <paramref name="folder"/> as the same folder when it is moved
    /// or renamed, or null when it cannot be read.
    /// </summary>
    /// <remarks>
    /// The kind of file system and the device always; the folder's own id only where the
    /// file system keeps identities and the id can be read.
    /// </remarks>
    public static SourceIdentity? IdentityOf(string folder)
    {
        // The kind and device are both required; without either there is no identity at all, not
        // even an unstable one.
        var kind = FileSystems.KindOf(folder);
        var device = FileSystems.DeviceOf(folder);
        if (kind == null || device == null) return null;
        if (FileSystems.KeepsIdentities(kind))
        {
            var fileId = WindowsFileId.Read(folder);
            if (fileId != null)
                return new SourceIdentity($"{kind}:{device}:{fileId}", StableIds: true);
        }
        // Keeps the trailing colon with an empty id, so the key has the same shape as a stable one
        // but only names the file system and device.
        return new SourceIdentity($"{kind}:{device}:", StableIds: false);
    }

    /// <summary>
    /// The same identity, stated for a file: two versions of one file share it, whatever
    /// their paths, device number included because file ids alone may repeat across
    /// volumes. Null when the file could not be read.
    /// </summary>
    public static string? FileKey(string path)
    {
        var device = FileSystems.DeviceNumberOf(path);
        // The file id is only read when the device number is known, since the key needs both.
        var intrinsic = device == null ? null : WindowsFileId.Read(path);
        // The device is written as exactly 16 hex digits, so the file id always starts at
        // character 16: device 0x801 gives "0000000000000801" followed by the id.
        return intrinsic == null
            ? null
            : device!.Value.ToString("x16", CultureInfo.InvariantCulture) + intrinsic;
    }
}

/// <summary>
/// What makes two folders the same folder when one is moved or renamed.
/// </summary>
/// <param name="Key">The identity itself: the kind of file system, the device inside it, and the folder's number.</param>
/// <param name="StableIds">
/// Whether the key carries the folder's own number, which survives the folder being moved.
/// </param>
internal sealed record SourceIdentity(string Key, bool StableIds);
