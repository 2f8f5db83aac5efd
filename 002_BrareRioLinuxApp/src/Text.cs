namespace BrareRio.Linux.App;

/// The shell's own words: what the chooser asks, what it offers to
/// export.
internal static class Text
{
    /// <summary>
    /// Only the exact code `en` gives English. Every other locale, `en-GB` included, gets French.
    /// </summary>
    public static string ChooseFolder(string locale) =>
        locale == "en" ? "Choose a folder" : "Choisir un dossier";

    public static string SaveArchive(string locale) =>
        locale == "en" ? "Export debugging" : "Exporter le débogage";

    public static string Updated(string locale) => locale == "en"
        ? "A new version of Miritia Drive is installed. Restart it to use it: About › Restart Miritia Drive."
        : "Une nouvelle version de Miritia Drive est installée. Redémarrez-le pour l’utiliser : À propos › Redémarrer Miritia Drive.";
}
