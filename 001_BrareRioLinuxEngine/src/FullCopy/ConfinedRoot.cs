using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace BrareRio.Linux.Engine.FullCopy;

/// <summary>
/// Le dossier synchronisé tel que la copie intégrale le touche. Chaque chemin est pris sous un
/// descripteur tenu sur la racine, un dossier après l'autre et jamais à travers un lien : rien de
/// ce qui est posé, déplacé ou enlevé ici n'atterrit dehors, même si un dossier est remplacé par un
/// lien entre-temps.
/// </summary>
public sealed class ConfinedRoot : IDisposable
{
    /// <summary>Where removals park files and downloads land before they take their place.</summary>
    public const string Partial = ".miritia-partial";

    private static readonly bool Arm = RuntimeInformation.ProcessArchitecture is Architecture.Arm or Architecture.Arm64;
    private static readonly int NoFollow = Arm ? 0x8000 : 0x20000;
    private static readonly int Folder = (Arm ? 0x4000 : 0x10000) | NoFollow | CloseOnExec;
    private const int CloseOnExec = 0x80000, WriteOnly = 0x1, Create = 0x40, Truncate = 0x200;
    private const int RemoveFolder = 0x200;
    private const uint NoReplace = 1;
    private const int ENOENT = 2, EPERM = 1, EACCES = 13, EEXIST = 17, ENOTDIR = 20, EISDIR = 21, ENOTEMPTY = 39, ELOOP = 40;

    private readonly SafeFileHandle _root;

    public ConfinedRoot(string root)
    {
        Root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(root));
        _root = new SafeFileHandle(open(Root, Folder & ~NoFollow, 0), ownsHandle: true);
        if (_root.IsInvalid) throw Failure(Marshal.GetLastPInvokeError(), Root);
    }

    /// <summary>The full path of the sync root.</summary>
    public string Root { get; }

    /// <summary>Makes the folder; false when a folder is already there.</summary>
    public bool CreateFolder(string relativePath)
    {
        var (parent, name) = Parent(relativePath);
        using (parent)
        {
            if (mkdirat(parent, name, 0x1FF) == 0) return true;
            var errno = Marshal.GetLastPInvokeError();
            // Only a real folder counts as there: a file or a link under that name is a failure.
            using var there = new SafeFileHandle(openat(parent, name, Folder, 0), ownsHandle: true);
            if (errno == EEXIST && !there.IsInvalid) return false;
            throw Failure(errno, relativePath);
        }
    }

    /// <summary>
    /// Moves what is at <paramref name="from"/> to <paramref name="to"/>; false when nothing is at
    /// <paramref name="from"/>. Something at <paramref name="to"/> is only replaced when asked.
    /// </summary>
    /// <exception cref="DirectoryNotFoundException">The destination's folder is missing.</exception>
    public bool Move(string from, string to, bool replace = false)
    {
        SafeFileHandle source;
        string name;
        try { (source, name) = Parent(from); }
        catch (DirectoryNotFoundException) { return false; }
        using (source)
        {
            var (target, targetName) = Parent(to);
            using (target)
            {
                if (renameat2(source, name, target, targetName, replace ? 0 : NoReplace) == 0) return true;
                var errno = Marshal.GetLastPInvokeError();
                if (errno == ENOENT && !Exists(source, name)) return false;
                throw Failure(errno, to);
            }
        }
    }

    /// <summary>Removes a file, a link (never what it points to) or an empty folder.</summary>
    public Removal Remove(string relativePath)
    {
        SafeFileHandle parent;
        string name;
        try { (parent, name) = Parent(relativePath); }
        catch (DirectoryNotFoundException) { return Removal.Absent; }
        using (parent)
        {
            if (unlinkat(parent, name, 0) == 0) return Removal.Removed;
            var errno = Marshal.GetLastPInvokeError();
            if (errno == EISDIR)
                errno = unlinkat(parent, name, RemoveFolder) == 0 ? 0 : Marshal.GetLastPInvokeError();
            return errno switch
            {
                0 => Removal.Removed,
                ENOENT => Removal.Absent,
                ENOTEMPTY or EEXIST => Removal.NotEmpty,
                _ => throw Failure(errno, relativePath),
            };
        }
    }

    /// <summary>Puts a file parked under <see cref="Partial"/> back into the tree, at <paramref name="to"/>.</summary>
    public void SetAside(string from, string to) => Move(IndexPaths.Join(Partial, from), to);

    /// <summary>Deletes one parked file, if it is still there.</summary>
    public void DeletePartial(string name) => Remove(IndexPaths.Join(Partial, name));

    /// <summary>Takes the parking folder away once nothing is parked in it.</summary>
    public void TidyPartial() => Remove(Partial);

    /// <summary>A new, empty parked file to write, replacing any left from an earlier try.</summary>
    public FileStream OpenPartial(string name)
    {
        CreateFolder(Partial);
        var (parent, file) = Parent(IndexPaths.Join(Partial, name));
        using (parent)
        {
            var handle = new SafeFileHandle(
                openat(parent, file, WriteOnly | Create | Truncate | NoFollow | CloseOnExec, 0x1B6), ownsHandle: true);
            if (handle.IsInvalid) throw Failure(Marshal.GetLastPInvokeError(), name);
            return new FileStream(handle, FileAccess.Write);
        }
    }

    public void Dispose() => _root.Dispose();

    /// <summary>
    /// The folder that holds the path, opened one step at a time from the root without following
    /// a link, and the last name in it.
    /// </summary>
    private (SafeFileHandle Parent, string Name) Parent(string relativePath)
    {
        var full = LongPath.Under(Root, relativePath);
        if (full.Length <= Root.Length + 1) throw new PathOutsideRootException("the root itself has no parent here");
        var parts = full[(Root.Length + 1)..].Split('/');
        var held = new SafeFileHandle(_root.DangerousGetHandle(), ownsHandle: false);
        foreach (var part in parts[..^1])
        {
            var next = new SafeFileHandle(openat(held, part, Folder, 0), ownsHandle: true);
            var errno = Marshal.GetLastPInvokeError();
            var link = next.IsInvalid && errno is ELOOP or ENOTDIR && readlinkat(held, part, new byte[1], 1) >= 0;
            held.Dispose();
            if (link) throw new PathOutsideRootException("a link stands on the way to " + relativePath);
            if (next.IsInvalid) throw errno is ENOTDIR ? new DirectoryNotFoundException(relativePath) : Failure(errno, relativePath);
            held = next;
        }

        return (held, parts[^1]);
    }

    private static bool Exists(SafeFileHandle parent, string name) =>
        readlinkat(parent, name, new byte[1], 1) >= 0 || Marshal.GetLastPInvokeError() != ENOENT;

    private static Exception Failure(int errno, string path)
    {
        var message = Marshal.GetPInvokeErrorMessage(errno) + ": " + path;
        return errno switch
        {
            ENOENT => new DirectoryNotFoundException(message),
            EACCES or EPERM => new UnauthorizedAccessException(message),
            _ => new IOException(message, errno),
        };
    }

    [DllImport("libc", SetLastError = true)]
    private static extern int open(string path, int flags, int mode);

    [DllImport("libc", SetLastError = true)]
    private static extern int openat(SafeFileHandle folder, string path, int flags, int mode);

    [DllImport("libc", SetLastError = true)]
    private static extern int mkdirat(SafeFileHandle folder, string path, int mode);

    [DllImport("libc", SetLastError = true)]
    private static extern int unlinkat(SafeFileHandle folder, string path, int flags);

    [DllImport("libc", SetLastError = true)]
    private static extern int renameat2(SafeFileHandle fromFolder, string from, SafeFileHandle toFolder, string to, uint flags);

    [DllImport("libc", SetLastError = true)]
    private static extern nint readlinkat(SafeFileHandle folder, string path, byte[] buffer, nint size);
}
