using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BrareRio.Core.Api;
using BrareRio.Core.Index;

namespace BrareRio.Linux.Engine.Explorer;

/// <summary>
/// Answers the verbs this product owns. Everything else is an honest message: pretending to copy a link would be the
/// same kind of lie as pretending to upload, only taken in the other direction.
/// </summary>
public sealed class ExplorerVerbs
{
    public ExplorerVerbs(ExplorerContext context)
    {
        _context = context;
    }

    /// <summary>Answers one request.</summary>
    /// <param name="request">What the shell asked for, and the path it asked about.</param>
    /// <param name="cancellationToken">Stops the wait for an answer.</param>
    /// <returns>A URL to hand to a browser, text to copy, or a message to show.</returns>
    public async Task<ExplorerAnswer> AnswerAsync(ExplorerRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        var strings = ExplorerStrings.For(_context.Locale);

        // A path outside the root gets its own message rather than an answer about a file that is not ours.
        if (!TryRelative(_context.Root, request.Path, out var relative))
            return Say(strings.Outside, "outside");

        // Readiness is awaited only after the path test, so a path outside the root is answered
        // without waiting on it.
        var state = await _context.Ready(cancellationToken).ConfigureAwait(false);
        // Any readiness other than these three falls through to answering the verb.
        switch (state)
        {
            case ExplorerReadiness.SignedOut: return Say(strings.SignedOut, "signed_out");
            case ExplorerReadiness.Offline: return Say(strings.Offline, "offline");
            case ExplorerReadiness.Suspended: return Say(strings.Suspended, "suspended");
        }

        // The root itself is the whole mounted tree: it can be viewed online, but not shared.
        if (relative.Length == 0)
            return request.Verb switch
            {
                ExplorerVerb.ShareLink => Say(strings.RootNotShareable, "root"),
                ExplorerVerb.ViewOnline => Open("my-files"),
                _ => Say(strings.FilesOnly, "root")
            };

        var entry = _context.Find(relative);
        // An entry that is indexed locally but no longer alive on the drive is answered as not
        // synced, since there is no drive entry to point at.
        if (entry is null || !entry.RemoteAlive)
            return Say(strings.NotSynced, "not_synced");

        // Any verb other than ViewOnline and Versions is answered as the link verb.
        return request.Verb switch
        {
            ExplorerVerb.ViewOnline => Open(entry.Kind == EntryKind.File
                ? $"my-files/entries/{entry.EntryId}"
                : $"my-files/folders/{entry.EntryId}"),
            ExplorerVerb.Versions => entry.Kind == EntryKind.File
                ? Open($"my-files/entries/{entry.EntryId}?view=versions")
                : Say(strings.FilesOnly, "folder"),
            _ => await LinkAsync(entry, strings, cancellationToken).ConfigureAwait(false)
        };
    }

    /// <summary>Answers Generate link: the drive's share link when it has one, and, at the moment it was asked, one made.</summary>
    private async Task<ExplorerAnswer> LinkAsync(IndexedEntry entry, ExplorerStrings strings, CancellationToken cancellationToken)
    {
        string? link;
        if (!string.IsNullOrEmpty(entry.ShareLink))
            link = entry.ShareLink;
        // Only online, for the moment the menu appeared. The shell runs the verb later; by then the connection may be
        // gone, and it should say that at the time it was asked rather than start a request that will fail.
        else if (!_context.Online().ExchangeReachable)
            return Say(strings.NoLink, "offline");
        else
        {
            try
            {
                link = (await _context.CreateLink(entry.EntryId, cancellationToken).ConfigureAwait(false)).Url;
            }
            catch (Exception exception)
            {
                // Only the exception's type name reaches the message, never its text.
                return Say(string.Format(strings.CreateLinkFailed, exception.GetType().Name), "error");
            }
        }

        // An empty stored link is never returned, because it sends the call to creation above; an
        // empty created URL ends as NoLink.
        return link is { Length: > 0 } ? new ExplorerAnswer { Copy = link, Outcome = "ok" } : Say(strings.NoLink, "error");
    }

    /// <summary>A browser answer for a route of the web product.</summary>
    private ExplorerAnswer Open(string path) => new()
    {
        Browse = new Uri(_context.Drive.AbsoluteUri.TrimEnd('/') + "/" + path),
        Outcome = "ok",
    };

    private static ExplorerAnswer Say(string message, string outcome) => new() { Message = message, Outcome = outcome };

    private readonly ExplorerContext _context;

    /// <summary>
    /// The path relative to the root, with backslashes as separators, or false when it is not inside the root.
    /// </summary>
    internal static bool TryRelative(string root, string path, out string relative)
    {
        // Every false return leaves relative empty.
        relative = string.Empty;
        string fullRoot;
        string candidate;
        try
        {
            // GetFullPath collapses "..", so "root/a/../../x" resolves outside and fails the
            // prefix test. Trimming makes "root/" and "root" compare equal.
            fullRoot = Path.TrimEndingDirectorySeparator(Path.GetFullPath(root));
            candidate = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path));
        }
        catch (Exception exception) when (exception is ArgumentException or NotSupportedException or PathTooLongException)
        {
            return false;
        }

        // The root itself gives an empty relative path, which AnswerAsync treats as the whole
        // tree.
        if (string.Equals(candidate, fullRoot, StringComparison.Ordinal))
            return true;

        // The separator is appended so a sibling such as "/home/u/DriveX" is not taken as inside
        // "/home/u/Drive".
        var inside = fullRoot + Path.DirectorySeparatorChar;
        if (!candidate.StartsWith(inside, StringComparison.Ordinal))
            return false;

        // For example, root "/home/u/Drive" and path "/home/u/Drive/a/b.txt" give "a/b.txt",
        // returned as "a\b.txt".
        var source = candidate[inside.Length..];

        // Only a path the root itself resolves counts as inside it.
        return RootPaths.TryResolve(root, source, out _) && (relative = source.Replace('/', '\\')) is { };
    }
}
