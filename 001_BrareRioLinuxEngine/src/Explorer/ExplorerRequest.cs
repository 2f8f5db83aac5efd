using System.Diagnostics.CodeAnalysis;

namespace BrareRio.Linux.Engine.Explorer;

/// <summary>
/// The <c>--explorer</c> context command the file manager runs on a selection: one verb
/// and one absolute path.
/// </summary>
/// <param name="Verb">What to do with the selection: a <see cref="ExplorerVerb"/>.</param>
/// <param name="Path">Exactly one absolute path.</param>
public sealed record ExplorerRequest(ExplorerVerb Verb, string Path)
{
    /// <summary>The switch that introduces the command, on the shared command line entry.</summary>
    public const string Switch = "--explorer";

    /// <summary>
    /// The stable words, never the enumeration names: a name rewritten by refactoring must
    /// not change what the shells installed by an earlier release send.
    /// </summary>
    private static readonly Dictionary<string, ExplorerVerb> Words =
        new(StringComparer.Ordinal)
        {
            ["share"] = ExplorerVerb.ShareLink,
            ["online"] = ExplorerVerb.ViewOnline,
            ["versions"] = ExplorerVerb.Versions,
        };

    /// <summary>
    /// First throws if Verb is not one of the three mapped values, such as a cast integer.
    /// </summary>
    public string Word => Words.First(pair => pair.Value == Verb).Key;

    /// <summary>
    /// Reads <c>--explorer share "C:\path\file.txt"</c>.
    /// </summary>
    /// <remarks>
    /// What follows the verb must be one quoted path and nothing else: a quote inside it, a
    /// control character or a path that is not fully qualified refuses the whole request.
    /// </remarks>
    public static bool TryParse(string? arguments, [NotNullWhen(true)] out ExplorerRequest? request)
    {
        request = null;
        if (string.IsNullOrWhiteSpace(arguments))
        {
            return false;
        }

        // Found rather than asserted at the start: the client's own options may come first.
        var position = arguments.IndexOf(Switch + " ", StringComparison.Ordinal);
        // The switch must open the arguments or follow a space, so an option that merely ends in
        // it is not taken for it.
        if (position < 0 || position > 0 && arguments[position - 1] != ' ')
        {
            return false;
        }

        // Skips the switch and the one space the search required: with the switch at 0, the tail
        // starts at index 11.
        var tail = arguments[(position + Switch.Length + 1)..].Trim();
        var space = tail.IndexOf(' ', StringComparison.Ordinal);
        // A verb with nothing after it has no space and is refused; words match case-sensitively.
        if (space <= 0 || !Words.TryGetValue(tail[..space], out var verb))
        {
            return false;
        }

        var rest = tail[(space + 1)..].Trim();
        // Two quotes around at least one character: a bare "" is refused.
        if (rest.Length < 3 || rest[0] is not '"' || rest[^1] is not '"')
        {
            return false;
        }

        var path = rest[1..^1];

        // A quote left inside the path means several paths or a broken one. An absolute
        // path is asked of the platform rather than guessed from its first character.
        if (!path.Contains('"', StringComparison.Ordinal)
            && path.All(c => !char.IsControl(c))
            && System.IO.Path.IsPathFullyQualified(path))
        {
            request = new ExplorerRequest(verb, path);
            return true;
        }

        return false;
    }
}
