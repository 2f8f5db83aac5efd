using System.Text;

namespace BrareRio.Linux.Engine;

/// <summary>What is wrong with a name the account holds, for the disk here.</summary>
public enum NameProblem { None, Empty, Reserved, Character, TooLong }

/// <summary>
/// Which names of the account cannot be laid on this disk: a Linux file name is at most 255
/// bytes, cannot be "." or "..", and holds neither '/' nor NUL. A backslash is refused too, being
/// the separator of the engine's relative paths.
/// </summary>
public static class WindowsNames
{
    /// <summary>The longest name, in UTF-8 bytes.</summary>
    public const int MaxBytes = 255;

    public static NameProblem Check(string name)
    {
        ArgumentNullException.ThrowIfNull(name);
        if (name.Length == 0) return NameProblem.Empty;
        if (name is "." or "..") return NameProblem.Reserved;
        if (name.AsSpan().IndexOfAny('/', '\\', '\0') >= 0) return NameProblem.Character;
        return Encoding.UTF8.GetByteCount(name) > MaxBytes ? NameProblem.TooLong : NameProblem.None;
    }

    /// <summary>The code a refused name is shown with; null for a name that is fine.</summary>
    public static string? ErrorCode(NameProblem problem) => problem switch
    {
        NameProblem.None => null,
        NameProblem.TooLong => "name_too_long",
        _ => "name_unsupported",
    };
}
