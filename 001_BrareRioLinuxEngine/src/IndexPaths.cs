namespace BrareRio.Linux.Engine;

/// <summary>
/// Le chemin comme texte, dans l'espace de l'index: des composants séparés par des
/// backslashes.
/// </summary>
public static class IndexPaths
{
    /// <summary>
    /// Ce qui contient le chemin: la chaîne jusqu'au dernier backslash; <c>""</c> s'il
    /// n'en a pas, la forme d'un composant de premier rang.
    /// </summary>
    public static string Parent(string path)
    {
        ArgumentNullException.ThrowIfNull(path);
        var cut = path.LastIndexOf('\\');
        // The cut keeps everything before the last backslash: "A\B\c" gives "A\B" and "c" gives
        // "". Only a backslash splits the path, never a slash.
        return cut >= 0 ? path[..cut] : string.Empty;
    }

    /// <summary>Le nom: le dernier composant.</summary>
    public static string Name(string path)
    {
        ArgumentNullException.ThrowIfNull(path);
        // When there is no backslash, LastIndexOf returns -1 and +1 turns it into 0, so the whole
        // string is the name. A trailing backslash gives "".
        return path[(path.LastIndexOf('\\') + 1)..];
    }

    /// <summary>Le nom sans son extension.</summary>
    public static string Stem(string path) => Path.GetFileNameWithoutExtension(Name(path));

    /// <summary>L'extension du nom, point compris; <c>""</c> s'il n'en a pas.</summary>
    public static string Extension(string path) => Path.GetExtension(Name(path));

    /// <summary>Le chemin d'un nom placé dans un dossier.</summary>
    public static string Join(string folder, string name) =>
        folder.Length == 0 ? name : folder + '\\' + name;
}
