using System.IO;
using System.Text.Json;
using BrareRio.Core.Api;
using BrareRio.Core.Index;
using BrareRio.Linux.Engine.CloudFiles;

namespace BrareRio.Linux.Engine.FullCopy;

/// <summary>
/// La couche de copie intégrale. Elle correspond à <see cref="PlaceholderLayer"/> pour le côté
/// local, avec trois différences assumées.
///
/// Rien n'est paresseux : <see cref="Create"/> pose le dossier et ne laisse jamais de fichier vide, il ne fixe pas d'épinglage, et
/// les marques de Windows n'existent pas.
/// </summary>
public sealed class CopyLayer(ConfinedRoot root, PendingWork work, CopySelection selection)
    : IPlaceholders
{
    /// <summary>
    /// Outcome codes that Create reports for each child. A code of 0 means the folder was newly
    /// made.
    /// </summary>
    private const int FileExists = unchecked((int)0x80070050);

    private const int AlreadyExists = unchecked((int)0x800700B7);

    private const int Failure = unchecked((int)0x80004005);

    public ConfinedRoot Root { get; } = root;

    public CopySelection Selection { get; } = selection;

    /// <summary>True si une entrée tombe dans un dossier non coché.</summary>
    public bool Excludes(IndexedEntry entry) => Selection.Excludes(entry);

    /// <summary>Un élément de cet emplacement, ou un lien qu'on ne ramasse pas pour un élément.</summary>
    public bool Occupied(string relativePath)
    {
        try
        {
            var full = LongPath.Under(Root.Root, relativePath);
            // A link counts as occupied even when neither existence check above sees it, so it is
            // never mistaken for a free slot.
            return File.Exists(full) || Directory.Exists(full) || new FileInfo(full).LinkTarget is not null;
        }
        catch (PathOutsideRootException)
        {
            // A path that escapes the root is reported as occupied, so nothing is ever laid there.
            return true;
        }
    }

    public void Fetch(IndexedEntry entry, string relativePath)
    {
        ArgumentNullException.ThrowIfNull(entry);
        ArgumentException.ThrowIfNullOrEmpty(relativePath);
        // Entries under an unchecked folder are never queued for download.
        if (Excludes(entry)) return;

        work.Enqueue(
            OperationKind.Download,
            entry.EntryId,
            JsonSerializer.Serialize(new WorkPayload { Path = relativePath }, WorkJson.Default.WorkPayload));
    }

    public IReadOnlyList<PlaceholderOutcome> Create(string parentRelativePath, IReadOnlyList<PlaceholderSpec> children)
    {
        ArgumentNullException.ThrowIfNull(parentRelativePath);
        ArgumentNullException.ThrowIfNull(children);
        var outcomes = new List<PlaceholderOutcome>(children.Count);
        foreach (var child in children)
        {
            var relative = IndexPaths.Join(parentRelativePath, child.Name);
            if (!child.IsDirectory)
            {
                // Un fichier vide n'existe pas dans ce mode : son contenu est téléchargé.
                if (Occupied(relative))
                {
                    outcomes.Add(new PlaceholderOutcome(
                        child.Name, FileExists));
                    continue;
                }
                // Files must go through Fetch. Reaching a free file slot here is a caller error,
                // not an outcome.
                throw new InvalidOperationException("a full copy never lays an empty file: it is fetched");
            }
            try
            {
                // A folder that is already there gives AlreadyExists rather than a failure, so
                // repeating Create is harmless.
                var created = Root.CreateFolder(relative);
                outcomes.Add(new PlaceholderOutcome(
                    child.Name, created ? PlaceholderOutcome.Ok : AlreadyExists));
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
            {
                // An HResult of 0 would read as success, so it is replaced by Failure.
                outcomes.Add(new PlaceholderOutcome(child.Name,
                    exception.HResult != 0 ? exception.HResult : Failure));
            }
        }
        return outcomes;
    }

    /// <summary>Un fichier ne se met pas à jour sur place : il est téléchargé à nouveau.</summary>
    public void Update(string relativePath, PlaceholderSpec spec, bool dehydrate = false)
    {
        ArgumentNullException.ThrowIfNull(spec);
        if (!spec.IsDirectory)
            throw new InvalidOperationException("a full copy never rewrites a file in place: it is fetched");
    }

    /// <summary>
    /// A full copy has no in-sync or pin marks, so these calls are accepted and do nothing.
    /// </summary>
    public void SetInSync(string relativePath, bool inSync) { }

    public void SetPin(string relativePath, Core.Index.PinState state, bool recurse) { }

    /// <summary>
    /// Rien à convertir : le fichier que l'utilisateur a posé est un fichier ordinaire, tenu pour
    /// adopté tel quel.
    /// </summary>
    public Adoption Adopt(string relativePath, FileIdentity identity) => Adoption.Converted;

    /// <summary>Rien ne marque un dossier : seule l'identité stockée le reconnaît.</summary>
    public FileIdentity? IdentityOf(string relativePath)
    {
        // A folder is recognised only when its inode matches a local file id stored in the index.
        var inode = InodeOf(relativePath);
        var known = inode is null ? null : Selection.Index.FindByLocalFileId(inode);
        return known is null
            ? null
            : new FileIdentity(known.EntryId, known.VersionId ?? Guid.Empty);
    }

    /// <summary>
    /// L'inode du fichier ou du dossier à ce chemin. Rien ailleurs ne reconnaît un dossier que l'on
    /// rencontre sous le nom qu'il a déjà.
    /// </summary>
    public string? InodeOf(string relativePath)
    {
        // A path outside the root gives null instead of throwing.
        try { return WindowsFileId.Read(LongPath.Under(Root.Root, relativePath)); }
        catch (PathOutsideRootException) { return null; }
    }

    /// <summary>
    /// Dépose l'inode des dossiers connus de l'index qui n'en ont pas encore.
    /// </summary>
    public void RecordFolderIdentities()
    {
        var index = Selection.Index;
        foreach (var entry in index.KnownToDisk())
        {
            // Only folders that have no stored inode yet are filled in. Folders that already have
            // one keep it.
            if (entry is null || entry.Kind != EntryKind.Folder || entry.LocalFileId is not null) continue;
            if (entry.SyncedPath is not { Length: > 0 } path) continue;
            if (entry.SyncedRevision is not { } revision) continue;
            // A link to a directory is not a folder here, so its target's inode is never recorded.
            if (!IsFolder(path)) continue;
            if (InodeOf(path) is not { } inode) continue;

            // Every synced value is written back unchanged. Only the inode is new.
            index.MarkSynced(
                entry.EntryId,
                revision,
                entry.SyncedHash,
                path,
                inode,
                entry.LocalMTime,
                entry.LocalSize);
        }
    }

    private bool IsFolder(string relativePath)
    {
        try
        {
            var folder = new DirectoryInfo(LongPath.Under(Root.Root, relativePath));
            return folder is { Exists: true, LinkTarget: null };
        }
        catch (PathOutsideRootException)
        {
            return false;
        }
    }
}
