using System.Globalization;
using System.IO.Compression;
using System.Text.Json;

namespace BrareRio.Linux.Engine;

/// <summary>
/// Bâtit l'archive zip de diagnostic sur un <see cref="Stream"/> quelconque plutôt que sur un chemin ;
/// l'ajouteur facultatif de <see cref="Write"/> peut joindre d'autres entrées à l'archive.
/// </summary>
public static class DiagnosticExport
{
    /// <summary>Nom d'archive proposé, p. ex. <c>miritia-drive-debug-20260524-1432.zip</c></summary>
    public static string SuggestedName(DateTimeOffset now)
        => $"miritia-drive-debug-{now.LocalDateTime.ToString("yyyyMMdd-HHmm", CultureInfo.InvariantCulture)}.zip";

    public static void Write(Stream destination,
                             IEnumerable<string> journal,
                             DiagnosticState state,
                             Action<ZipArchive>? more = null)
    {
        ArgumentNullException.ThrowIfNull(destination);
        ArgumentNullException.ThrowIfNull(journal);
        ArgumentNullException.ThrowIfNull(state);
        // leaveOpen leaves the caller's stream open; the central directory is written when the
        // archive is disposed at the end of this method.
        using var zip = new ZipArchive(destination, ZipArchiveMode.Create, leaveOpen: true);
        // The entry is closed before the next one is created, since in Create mode only one entry
        // may be open at a time.
        using (var written = zip.CreateEntry("etat.json", CompressionLevel.Optimal).Open())
        {
            JsonSerializer.Serialize(written, state, DiagnosticJson.Default.DiagnosticState);
        }

        AddDays(zip, "journal/", journal);
        more?.Invoke(zip);
    }

    internal static void AddDays(ZipArchive zip, string folder, IEnumerable<string> files)
    {
        foreach (var file in files)
        {
            // Lecture partagée tant que le service écrit dans le même jour.
            byte[] content;
            try
            {
                using var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                // The whole file is read into memory first, so a read that fails midway leaves no
                // half-written entry in the archive.
                using var copy = new MemoryStream();
                source.CopyTo(copy);
                content = copy.ToArray();
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
            {
                // Un jour illisible est sauté sans faire tout échouer.
                continue;
            }

            using var written = zip.CreateEntry(folder + Path.GetFileName(file), CompressionLevel.Optimal).Open();
            written.Write(content);
        }
    }
}
