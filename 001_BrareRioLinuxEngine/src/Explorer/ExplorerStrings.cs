using System.Globalization;

namespace BrareRio.Linux.Engine.Explorer;

/// <summary>
/// The messages an answer is worded with, in the two languages the client speaks.
/// </summary>
public sealed record ExplorerStrings
{
    /// <summary>In French; the default reading.</summary>
    public static ExplorerStrings French { get; } = new()
    {
        LinkCopied = days => days == 1
            ? "Lien de partage copié. Il expire dans 1 jour ; gérez-le dans « Liens partagés »."
            : string.Create(CultureInfo.InvariantCulture,
                $"Lien de partage copié. Il expire dans {days} jours ; gérez-le dans « Liens partagés »."),
        CopyFailed =
            "Le lien a été créé mais n'a pas pu être copié : le presse-papiers est occupé. " +
            "Retrouvez-le dans « Liens partagés ».",
        Outside = "Cet élément n'est pas dans votre dossier Miritia Drive.",
        SignedOut = "Connectez-vous à Miritia Drive pour cela.",
        NotSynced = "Cet élément n'est pas encore sur Miritia Drive. " +
            "Réessayez une fois qu'il est synchronisé.",
        RootNotShareable =
            "Le dossier Miritia Drive entier ne peut pas être partagé : partagez un dossier ou un " +
            "fichier qu'il contient.",
        FilesOnly = "Seuls les fichiers ont des versions.",
        LimitReached =
            "Trop de liens de partage actifs. Révoquez-en dans « Liens partagés », puis réessayez.",
        Restricted = "L'état de votre compte ne permet pas de créer un lien pour le moment.",
        Offline = "Miritia Drive n'arrive pas à joindre le serveur. Réessayez une fois connecté.",
        Suspended =
            "Votre compte Miritia Drive est suspendu : Miritia Drive ne peut rien faire pour le moment.",
        Failed = "Le lien n'a pas pu être créé. Réessayez dans un instant.",
        NoLink = "Miritia Drive n'a pas donné de lien pour cet élément. Réessayez dans un instant.",
        CreateLinkFailed = "Le lien n'a pas pu être créé ({0}). Réessayez dans un instant.",
    };

    /// <summary>English texts, close to the French ones.</summary>
    public static ExplorerStrings English { get; } = new()
    {
        LinkCopied = days => days == 1
            ? "Share link copied. It expires in 1 day; manage it under “Shared links”."
            : string.Create(CultureInfo.InvariantCulture,
                $"Share link copied. It expires in {days} days; manage it under “Shared links”."),
        CopyFailed =
            "The link was created but could not be copied: the clipboard is busy. Find it under " +
            "“Shared links”.",
        Outside = "This item is not in your Miritia Drive folder.",
        SignedOut = "Sign in to Miritia Drive to do this.",
        NotSynced = "This item is not on Miritia Drive yet. Try again once it has synced.",
        RootNotShareable =
            "The whole Miritia Drive folder cannot be shared: share a folder or a file inside it.",
        FilesOnly = "Only files have versions.",
        LimitReached =
            "Too many active share links. Revoke some under “Shared links”, then try again.",
        Restricted = "Your account's state does not allow creating a link right now.",
        Offline = "Miritia Drive cannot reach the server. Try again once you are connected.",
        Suspended =
            "Your Miritia Drive account is suspended: Miritia Drive cannot do anything for now.",
        Failed = "The link could not be created. Try again in a moment.",
        NoLink = "Miritia Drive gave no link for this item. Try again in a moment.",
        CreateLinkFailed = "The link could not be created ({0}). Try again in a moment.",
    };

    /// <summary>
    /// The texts for a locale: English for <c>"en"</c>, French for anything else, an unknown
    /// or missing locale included.
    /// </summary>
    public static ExplorerStrings For(string? locale) =>
        locale == "en" ? English : French;

    /// <summary>The confirmation of a copied link, given the days until it expires.</summary>
    public required Func<int, string> LinkCopied { get; init; }

    /// <summary>The link exists but the clipboard could not take it.</summary>
    public required string CopyFailed { get; init; }

    /// <summary>The item lies outside the synced folder.</summary>
    public required string Outside { get; init; }

    /// <summary>No account is signed in.</summary>
    public required string SignedOut { get; init; }

    /// <summary>The item has not been synced yet.</summary>
    public required string NotSynced { get; init; }

    /// <summary>The synced folder itself cannot be shared.</summary>
    public required string RootNotShareable { get; init; }

    /// <summary>Versions exist for files only.</summary>
    public required string FilesOnly { get; init; }

    /// <summary>Too many active share links.</summary>
    public required string LimitReached { get; init; }

    /// <summary>The account's state forbids creating a link.</summary>
    public required string Restricted { get; init; }

    /// <summary>The server cannot be reached.</summary>
    public required string Offline { get; init; }

    /// <summary>The account is suspended.</summary>
    public required string Suspended { get; init; }

    /// <summary>The link could not be created.</summary>
    public required string Failed { get; init; }

    /// <summary>The drive answered without a link.</summary>
    public required string NoLink { get; init; }

    /// <summary>Creating the link failed; <c>{0}</c> is the kind of failure.</summary>
    public required string CreateLinkFailed { get; init; }
}
