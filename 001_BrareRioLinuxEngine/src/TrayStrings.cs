/*
 * Holds the tray's wording in two fixed variants, French and English, and chooses one from a
 * two-letter language code, where only "en" (in any letter case) gives English and everything
 * else, null included, gives French. Each variant overrides the abstract members with its own
 * sentences, plural forms and service names. The base class keeps the shared formatting:
 * gigabytes, percentages and dates, plus the service notice. That notice goes from ServiceLine to
 * ServiceSentence to ServiceList, which call back into each variant's ServiceName and phrase
 * templates. The two instances are created once and hold no mutable state.
 */
using System.Globalization;

namespace BrareRio.Linux.Engine;

/// <summary>
/// The tray's words, by the language of its user's system.
/// </summary>
public abstract class TrayStrings
{
    /// <summary>Where the menu breaks a too-long progress line.</summary>
    public const int MaxServiceLine = 60;

    /// <summary>Select by the system's language. French is the fallback.</summary>
    public static TrayStrings For(string twoLetterLanguage)
        => string.Equals(twoLetterLanguage, "en", StringComparison.OrdinalIgnoreCase) ? English : French;

    /// <summary>The instance for the current culture, falling back to French.</summary>
    public static TrayStrings ForCurrentCulture()
        => For(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);

    // ---- Words, tone and level ------------------------------------------

    public abstract string SignedOut { get; }
    public abstract string UpToDate { get; }
    public abstract string Working { get; }
    public abstract string Paused { get; }
    public abstract string Offline { get; }
    public abstract string NeedsAttention { get; }
    public abstract string Refused { get; }

    /// <summary>“Connexion…”: the gap between a click and the runtime's first word.</summary>
    public abstract string SigningIn { get; }

    /// <summary>“En attente du navigateur…”</summary>
    public abstract string AwaitingBrowser { get; }

    /// <summary>“Terminez la connexion dans votre navigateur”: what the user actually has to do.</summary>
    public abstract string FinishInBrowser { get; }

    /// <summary>“connexion de ce PC refusée”, or empty when the code does not say.</summary>
    public abstract string RefusedBecause(string code);

    /// <summary>“3 éléments en attente”</summary>
    public abstract string Pending(int count);

    /// <summary>“5 échecs”</summary>
    public abstract string Failed(int count);

    /// <summary>“3 noms impossibles ici”</summary>
    public abstract string Unsyncable(int count);

    /// <summary>“aucune connexion” and the like.</summary>
    public abstract string Reason(PauseReason reason);

    /// <summary>“Espace presque plein (95 %)”</summary>
    public abstract string QuotaTight(double fullness);

    /// <summary>“Ouvrir le dossier”</summary>
    public abstract string OpenFolder { get; }

    /// <summary>“Ouvrir Miritia Drive”</summary>
    public abstract string OpenWindow { get; }

    /// <summary>“Mettre en pause 1 h”</summary>
    public abstract string PauseForAnHour { get; }

    /// <summary>“Reprendre”</summary>
    public abstract string ResumeNow { get; }

    /// <summary>“Paramètres”</summary>
    public abstract string Settings { get; }

    /// <summary>“Quitter”</summary>
    public abstract string Quit { get; }

    /// <summary>“Mettre en pause jusqu’à demain”</summary>
    public abstract string PauseUntilTomorrow { get; }

    // ---- Notifications ---------------------------------------------------

    /// <summary>“3 fichiers ont changé ici et en ligne : les deux versions sont conservées”</summary>
    public abstract string Conflicts(int count);

    /// <summary>“2 éléments du drive portent un nom que Windows refuse”</summary>
    public abstract string Unsyncables(int count);

    /// <summary>“Première sauvegarde terminée : Documents”</summary>
    public abstract string BackupDone(string folder);

    /// <summary>“3 premières sauvegardes terminées”</summary>
    public abstract string BackupsDone(int count);

    /// <summary>“Synchronisation terminée : 2 fichiers envoyés, 1 sauvegardé”: only the counts above zero.</summary>
    public abstract string SyncFinished(int sent, int received, int backedUp);

    /// <summary>“2 fichiers n’ont pas pu être envoyés : voir Activité”</summary>
    public abstract string UploadsFailed(int count);

    /// <summary>“Votre espace Miritia Drive est bientôt plein (88 %)”</summary>
    public abstract string QuotaNearlyFull(double fullness);

    /// <summary>“Votre espace Miritia Drive est plein : les envois attendent qu’il se libère, les téléchargements continuent”</summary>
    public abstract string QuotaFull { get; }

    /// <summary>“Ce PC a été déconnecté de votre compte Miritia : ouvrez Miritia Drive pour vous reconnecter”</summary>
    public abstract string SessionEnded { get; }

    /// <summary>“Votre compte Miritia Drive est suspendu : la synchronisation est arrêtée, vos fichiers restent sur ce PC”</summary>
    public abstract string AccountSuspended { get; }

    /// <summary>“Espace disque faible sur ce PC (0,8 Go libres) : « Libérer de l’espace » dans Paramètres”</summary>
    public abstract string DiskLow(long freeBytes);

    /// <summary>“Votre Miritia Drive a été restauré depuis une sauvegarde : ce PC se resynchronise sans rien supprimer et renvoie ce qui manque au drive”</summary>
    public abstract string CatalogRestored { get; }

    /// <summary>Downloads refused after a paid plan ended, with the deletion date when there is one.</summary>
    public abstract string DownloadsRefused(DateTimeOffset? deleteAt);

    /// <summary>“La fenêtre de Miritia Drive a besoin du composant Microsoft Edge WebView2, absent de ce PC. La synchronisation continue ; installez-le pour ouvrir la fenêtre.”</summary>
    public abstract string WebViewMissing { get; }

    /// <summary>“Télécharger WebView2”</summary>
    public abstract string WebViewDownload { get; }

    // ---- Services --------------------------------------------------------

    /// <summary>A service's name, as the prose names it.</summary>
    protected abstract string ServiceName(string service);

    /// <summary>“ et ” between two names.</summary>
    protected abstract string Pair { get; }

    /// <summary>“ et ” before the last of three or more.</summary>
    protected abstract string LastOfMany { get; }

    /// <summary>“Perturbations possibles sur …”</summary>
    protected abstract string PossibleDisruption(string services);

    /// <summary>“Ralentissements en cours sur …”</summary>
    protected abstract string Slowdown(string services);

    /// <summary>“Dysfonctionnement en cours sur …”</summary>
    protected abstract string Malfunction(string services);

    /// <summary>“Coupure en cours sur …”</summary>
    protected abstract string Outage(string services);

    /// <summary>“L'incident sur … est résolu”</summary>
    protected abstract string IncidentResolved(string services);

    /// <summary>“Maintenance prévue sur …”</summary>
    protected abstract string MaintenancePlanned(string services);

    /// <summary>“Une maintenance est en cours sur …”</summary>
    protected abstract string MaintenanceInProgress(string services);

    /// <summary>“La maintenance sur … est terminée”</summary>
    protected abstract string MaintenanceCompleted(string services);

    /// <summary>The separator of the tooltip's parts.</summary>
    public virtual string Separator => " · ";

    /// <summary>
    /// The menu's one-line service notice, empty when all is well.
    /// </summary>
    public string ServiceLine(ServiceBanner banner)
    {
        ArgumentNullException.ThrowIfNull(banner);
        // The tone is compared exactly, so only the lowercase "ok" hides the notice; any other
        // tone, null included, produces a line.
        if (banner.Tone == "ok") return string.Empty;
        // The two-character "⚠ " prefix counts against MaxServiceLine, which leaves the sentence
        // 58 characters before Shortened cuts it.
        return Shortened("⚠ " + ServiceSentence(banner), MaxServiceLine);
    }

    /// <summary>
    /// The sentence for a service announcement: maintenance by its phase,
    /// an incident by its level, or resolved.
    /// </summary>
    public string ServiceSentence(ServiceBanner banner)
    {
        ArgumentNullException.ThrowIfNull(banner);
        // A list holding no catalog service gives an empty string, which each template then
        // receives in place of the names.
        var services = ServiceList(banner.Services);
        // Maintenance is chosen by phase, and any phase other than planned or in_progress, null
        // included, reads as completed. Every other kind is an incident, where the phase
        // "resolved" comes before the level and an unknown level reads as possible disruption.
        var words = banner.Kind == "maintenance"
            ? banner.Phase switch
            {
                "planned" => MaintenancePlanned(services),
                "in_progress" => MaintenanceInProgress(services),
                _ => MaintenanceCompleted(services),
            }
            : banner.Phase == "resolved" ? IncidentResolved(services)
            : banner.Level switch
            {
                "degraded" => Slowdown(services),
                "partial_outage" => Malfunction(services),
                "major_outage" => Outage(services),
                _ => PossibleDisruption(services),
            };
        // English incident templates begin with the service names, so this raises the first
        // letter, for example "e-mails: outage in progress" to "E-mails: outage in progress". The
        // length check keeps words[0] from throwing on an empty sentence.
        return words.Length == 0 ? words : char.ToUpperInvariant(words[0]) + words[1..];
    }

    /// <summary>The named services, joined as prose.</summary>
    public string ServiceList(IReadOnlyList<string> services)
    {
        ArgumentNullException.ThrowIfNull(services);
        // "all" takes over the whole list, so ["drive", "all"] reads as "all services" and drive
        // is not named.
        if (services.Contains("all", StringComparer.Ordinal))
            return ServiceName("all");
        // The loop runs over ServiceBanner.Catalog rather than the input, so names come out in
        // catalog order and any name missing from the catalog is dropped.
        var named = ServiceBanner.Catalog.Where(service => services.Contains(service, StringComparer.Ordinal))
            .Select(ServiceName).ToList();
        // In English, two names give "Miritia ID and Miritia Drive" and three give "online
        // editing, share links, and payments". French uses " et " in both places, giving "a, b et
        // c".
        return named.Count switch
        {
            0 => string.Empty,
            1 => named[0],
            2 => named[0] + Pair + named[1],
            _ => string.Join(", ", named.Take(named.Count - 1)) + LastOfMany + named[^1],
        };
    }

    /// <summary>Shortens the line to <paramref name="limit"/> without cutting through a word.</summary>
    private static string Shortened(string line, int limit)
    {
        // Lines within the limit come back unchanged; a longer result is never more than limit
        // characters, because the head keeps limit − 1 characters and one ellipsis is added.
        if (line.Length <= limit) return line;
        var head = line[..(limit - 1)];
        var space = head.LastIndexOf(' ');
        // The cut moves back to a space only when that space lies past half the limit. With limit
        // 60, a last space at 52 trims the head to 52 characters, but a space at 20, or none at
        // all (−1), keeps all 59 characters and cuts through the word.
        if (space > limit / 2) head = head[..space];
        // Trailing spaces and commas are removed so the ellipsis never follows ", ".
        return head.TrimEnd(' ', ',') + '…';
    }

    /// <summary>
    /// A byte count in gigabytes, with the decimal mark of the language
    /// it is read in.
    /// </summary>
    protected static string Gigabytes(long bytes, string unit, char decimalMark)
        => (bytes / 1073741824d)
            .ToString("0.0", CultureInfo.InvariantCulture)
            .Replace('.', decimalMark) + '\u00A0' + unit;

    /// <summary>
    /// A share as a percentage: “99 %” in French, “99%” in English.
    /// </summary>
    protected static string Percent(double share, string separator)
        => Math.Round(share * 100).ToString("0", CultureInfo.InvariantCulture) + separator + '%';

    /// <summary>
    /// A moment as a day: “12 novembre 2026” in French, “November 12, 2026” in English,
    /// “1er octobre 2026” included.
    /// </summary>
    protected static string Day(DateTimeOffset moment, IReadOnlyList<string> months, bool english)
    {
        // months is indexed by month − 1 and so needs twelve entries, January first.
        ArgumentNullException.ThrowIfNull(months);
        // The date is shown in the machine's local time, so 2026-09-30T23:30Z read at UTC+2 is
        // given as October 1, "1er octobre 2026" in French.
        var local = moment.ToLocalTime();
        // Invariant culture keeps the digits plain, whatever the current culture.
        var day = local.Day.ToString(CultureInfo.InvariantCulture);
        var year = local.Year.ToString(CultureInfo.InvariantCulture);
        var month = months[local.Month - 1];
        // English gives "October 1, 2026" with no ordinal; French uses "1er" only on the first day
        // of the month.
        return english
            ? $"{month} {day}, {year}"
            : $"{(local.Day == 1 ? "1er" : day)} {month} {year}";
    }

    /// <summary>
    /// Private, so callers reach it only through the French property or For.
    /// </summary>
    private sealed class FrenchStrings : TrayStrings
    {
        /// <summary>
        /// Ordered January to December because Day looks a month up by its number.
        /// </summary>
        private static readonly string[] Months =
        [
            "janvier", "février", "mars", "avril", "mai", "juin",
            "juillet", "août", "septembre", "octobre", "novembre", "décembre",
        ];

        public override string SignedOut => "Non connecté";
        public override string UpToDate => "À jour";
        public override string Working => "Synchronisation…";
        public override string Paused => "En pause";
        public override string Offline => "Hors ligne";
        public override string NeedsAttention => "Des éléments demandent votre attention";
        public override string Refused => "Refusé par le drive";
        public override string SigningIn => "Connexion…";
        public override string AwaitingBrowser => "En attente du navigateur…";
        public override string FinishInBrowser => "Terminez la connexion dans votre navigateur";

        /// <summary>
        /// A code not listed here gives an empty string, which the contract reserves for a code
        /// that gives no reason.
        /// </summary>
        public override string RefusedBecause(string code) => code switch
        {
            "signed_out" => "connexion de ce PC refusée",
            "account_restricted" => "compte suspendu",
            "storage_not_ready" => "stockage pas prêt",
            _ => string.Empty,
        };

        /// <summary>
        /// Only exactly 1 takes the singular, so 0 reads "0 éléments en attente".
        /// </summary>
        public override string Pending(int count) => count == 1 ? "1 élément en attente" : $"{count} éléments en attente";
        public override string Failed(int count) => count == 1 ? "1 échec" : $"{count} échecs";
        public override string Unsyncable(int count) => count == 1 ? "1 nom impossible ici" : $"{count} noms impossibles ici";

        /// <summary>
        /// A PauseReason not listed here, user pauses among them, reads as paused by the user.
        /// </summary>
        public override string Reason(PauseReason reason) => reason switch
        {
            PauseReason.Offline => "aucune connexion",
            PauseReason.OverDataLimit => "forfait de données dépassé",
            PauseReason.Roaming => "connexion en itinérance",
            PauseReason.Metered => "connexion facturée au volume",
            PauseReason.SavingEnergy => "économiseur de batterie",
            PauseReason.QuotaFull => "espace plein, envois suspendus",
            PauseReason.ReadOnly => "compte fermé, lecture seule",
            PauseReason.AccountSuspended => "compte suspendu",
            _ => "suspendu par vous",
        };

        /// <summary>
        /// The P0 format follows the current culture, not this variant, so 0.95 gives "95 %" under
        /// fr-FR and "95%" under en-US; QuotaNearlyFull instead fixes its own separator.
        /// </summary>
        public override string QuotaTight(double fullness) => $"Espace presque plein ({fullness:P0})";

        public override string OpenFolder => "Ouvrir le dossier";
        public override string OpenWindow => "Ouvrir Miritia Drive";
        public override string PauseForAnHour => "Mettre en pause 1 h";
        public override string ResumeNow => "Reprendre";
        public override string Settings => "Paramètres";
        public override string Quit => "Quitter";
        public override string PauseUntilTomorrow => "Mettre en pause jusqu’à demain";

        /// <summary>
        /// The singular writes "Un" as a word instead of the digit.
        /// </summary>
        public override string Conflicts(int count)
            => count == 1
                ? "Un fichier a changé ici et en ligne : les deux versions sont conservées"
                : $"{count} fichiers ont changé ici et en ligne : les deux versions sont conservées";

        public override string Unsyncables(int count)
            => count == 1
                ? "Un élément du drive porte un nom que Windows refuse"
                : $"{count} éléments du drive portent un nom que Windows refuse";

        /// <summary>
        /// The folder name is added after the colon exactly as given.
        /// </summary>
        public override string BackupDone(string folder) => "Première sauvegarde terminée : " + folder;
        public override string BackupsDone(int count) => $"{count} premières sauvegardes terminées";

        /// <summary>
        /// Only counts above zero add a part. For example, sent 2, received 0 and backedUp 1 give
        /// "Synchronisation terminée : 2 fichiers envoyés, 1 sauvegardé"; all zeros leave nothing
        /// after the colon.
        /// </summary>
        public override string SyncFinished(int sent, int received, int backedUp)
        {
            var parts = new List<string>(3);
            if (sent > 0) parts.Add(sent == 1 ? "1 fichier envoyé" : $"{sent} fichiers envoyés");
            if (received > 0) parts.Add(received == 1 ? "1 reçu" : $"{received} reçus");
            if (backedUp > 0) parts.Add(backedUp == 1 ? "1 sauvegardé" : $"{backedUp} sauvegardés");
            return "Synchronisation terminée : " + string.Join(", ", parts);
        }

        public override string UploadsFailed(int count)
            => count == 1
                ? "Un fichier n’a pas pu être envoyé : voir Activité"
                : $"{count} fichiers n’ont pas pu être envoyés : voir Activité";

        /// <summary>
        /// Percent multiplies by 100 and calls Math.Round, which rounds halves to even, so 0.125
        /// gives "12 %". The no-break space keeps the number and "%" on one line.
        /// </summary>
        public override string QuotaNearlyFull(double fullness)
            => "Votre espace Miritia Drive est bientôt plein (" + Percent(fullness, "\u00A0") + ")";

        public override string QuotaFull
            => "Votre espace Miritia Drive est plein : les envois attendent qu’il se libère, les téléchargements continuent";

        public override string SessionEnded
            => "Ce PC a été déconnecté de votre compte Miritia : ouvrez Miritia Drive pour vous reconnecter";

        public override string AccountSuspended
            => "Votre compte Miritia Drive est suspendu : la synchronisation est arrêtée, vos fichiers restent sur ce PC";

        /// <summary>
        /// Gigabytes divides by 2^30 and keeps one decimal with a comma. For example, 1610612736
        /// bytes gives "1,5 Go", with a no-break space before the unit.
        /// </summary>
        public override string DiskLow(long freeBytes)
            => "Espace disque faible sur ce PC (" + Gigabytes(freeBytes, "Go", ',') + " libres) : « Libérer de l’espace » dans Paramètres";

        public override string CatalogRestored
            => "Votre Miritia Drive a été restauré depuis une sauvegarde : ce PC se resynchronise sans rien supprimer et renvoie ce qui manque au drive";

        /// <summary>
        /// With no deletion date, the open-ended sentence follows the shared start; with a date,
        /// Day writes it in French form.
        /// </summary>
        public override string DownloadsRefused(DateTimeOffset? deleteAt)
        {
            const string Start = "Téléchargement suspendu : votre offre payante est terminée et votre Miritia Drive dépasse le quota de l’offre Gratuite. ";
            return Start + (deleteAt is { } deadline
                ? "Libérez de l’espace ou réabonnez-vous avant le " + Day(deadline, Months, english: false) + " : ce qui dépasse sera alors supprimé."
                : "Libérez de l’espace ou réabonnez-vous pour rouvrir vos fichiers.");
        }

        public override string WebViewMissing
            => "La fenêtre de Miritia Drive a besoin du composant Microsoft Edge WebView2, absent de ce PC. La synchronisation continue ; installez-le pour ouvrir la fenêtre.";

        public override string WebViewDownload => "Télécharger WebView2";

        /// <summary>
        /// A service name not listed here comes back unchanged, so a new catalog entry shows under
        /// its raw key until it gets a translation.
        /// </summary>
        protected override string ServiceName(string service) => service switch
        {
            "all" => "l'ensemble des services",
            "account" => "Miritia ID",
            "drive" => "Miritia Drive",
            "office" => "l'édition en ligne",
            "desktop" => "les applications de bureau",
            "shares" => "les liens de partage",
            "billing" => "les paiements",
            "mail" => "les e-mails",
            _ => service,
        };

        /// <summary>
        /// French uses the same " et " for two names and before the last of many, so it has no
        /// serial comma.
        /// </summary>
        protected override string Pair => " et ";
        protected override string LastOfMany => " et ";
        protected override string PossibleDisruption(string services) => "Perturbations possibles sur " + services;
        protected override string Slowdown(string services) => "Ralentissements en cours sur " + services;
        protected override string Malfunction(string services) => "Dysfonctionnement en cours sur " + services;
        protected override string Outage(string services) => "Coupure en cours sur " + services;
        /// <summary>
        /// In French the services fall in the middle of the sentence, so ServiceSentence's
        /// capitalization leaves these templates unchanged.
        /// </summary>
        protected override string IncidentResolved(string services) => "L'incident sur " + services + " est résolu";
        protected override string MaintenancePlanned(string services) => "Maintenance prévue sur " + services;

        protected override string MaintenanceInProgress(string services)
            => "Une maintenance est en cours sur " + services;

        protected override string MaintenanceCompleted(string services) => "La maintenance sur " + services + " est terminée";
    }

    /// <summary>
    /// Private, so callers reach it only through the English property or For("en").
    /// </summary>
    private sealed class EnglishStrings : TrayStrings
    {
        /// <summary>
        /// In the same January-first order as the French months, for the same month − 1 lookup.
        /// </summary>
        private static readonly string[] Months =
        [
            "January", "February", "March", "April", "May", "June",
            "July", "August", "September", "October", "November", "December",
        ];

        public override string SignedOut => "Not signed in";
        public override string UpToDate => "Up to date";
        public override string Working => "Syncing…";
        public override string Paused => "Paused";
        public override string Offline => "Offline";
        public override string NeedsAttention => "Some items need you";
        public override string Refused => "Refused by the drive";
        public override string SigningIn => "Signing in…";
        public override string AwaitingBrowser => "Waiting for the browser…";
        public override string FinishInBrowser => "Finish signing in in your browser";

        /// <summary>
        /// Maps the same codes as the French variant, and an unknown code again gives an empty
        /// string.
        /// </summary>
        public override string RefusedBecause(string code) => code switch
        {
            "signed_out" => "this PC’s sign-in refused",
            "account_restricted" => "account suspended",
            "storage_not_ready" => "storage not ready",
            _ => string.Empty,
        };

        /// <summary>
        /// Only exactly 1 is singular, so 0 reads "0 items waiting".
        /// </summary>
        public override string Pending(int count) => count == 1 ? "1 item waiting" : $"{count} items waiting";
        public override string Failed(int count) => count == 1 ? "1 failure" : $"{count} failures";
        public override string Unsyncable(int count) => count == 1 ? "1 name that cannot exist here" : $"{count} names that cannot exist here";

        /// <summary>
        /// As in French, a PauseReason not listed here reads as paused by the user.
        /// </summary>
        public override string Reason(PauseReason reason) => reason switch
        {
            PauseReason.Offline => "no connection",
            PauseReason.OverDataLimit => "over the data limit",
            PauseReason.Roaming => "roaming",
            PauseReason.Metered => "metered connection",
            PauseReason.SavingEnergy => "battery saver",
            PauseReason.QuotaFull => "storage full, uploads on hold",
            PauseReason.ReadOnly => "account closed, read-only",
            PauseReason.AccountSuspended => "account suspended",
            _ => "paused by you",
        };

        /// <summary>
        /// P0 again follows the current culture, so a French system with English selected can show
        /// "95 %".
        /// </summary>
        public override string QuotaTight(double fullness) => $"Storage nearly full ({fullness:P0})";

        public override string OpenFolder => "Open folder";
        public override string OpenWindow => "Open Miritia Drive";
        public override string PauseForAnHour => "Pause for 1 hour";
        public override string ResumeNow => "Resume";
        public override string Settings => "Settings";
        public override string Quit => "Quit";
        public override string PauseUntilTomorrow => "Pause until tomorrow";

        public override string Conflicts(int count)
            => count == 1
                ? "A file changed here and online: both versions were kept"
                : $"{count} files changed here and online: both versions were kept";

        public override string Unsyncables(int count)
            => count == 1
                ? "An item on the drive has a name Windows refuses"
                : $"{count} items on the drive have names Windows refuses";

        public override string BackupDone(string folder) => "First backup finished: " + folder;
        public override string BackupsDone(int count) => $"{count} first backups finished";

        /// <summary>
        /// Built like the French version, but only the sent count has a singular form: received 1
        /// reads "1 received", which is the same as the plural.
        /// </summary>
        public override string SyncFinished(int sent, int received, int backedUp)
        {
            var parts = new List<string>(3);
            if (sent > 0) parts.Add(sent == 1 ? "1 file sent" : $"{sent} files sent");
            // "received" and "backed up" do not change with the count, so they need no singular
            // branch.
            if (received > 0) parts.Add($"{received} received");
            if (backedUp > 0) parts.Add($"{backedUp} backed up");
            return "Sync complete: " + string.Join(", ", parts);
        }

        public override string UploadsFailed(int count)
            => count == 1
                ? "A file could not be sent: see Activity"
                : $"{count} files could not be sent: see Activity";

        /// <summary>
        /// An empty separator joins the number to the sign, so 0.88 reads "88%".
        /// </summary>
        public override string QuotaNearlyFull(double fullness)
            => "Your Miritia Drive space is nearly full (" + Percent(fullness, string.Empty) + ")";

        public override string QuotaFull
            => "Your Miritia Drive space is full: uploads wait for room, downloads go on";

        public override string SessionEnded
            => "This PC was signed out of your Miritia account: open Miritia Drive to sign in again";

        public override string AccountSuspended
            => "Your Miritia Drive account is suspended: syncing has stopped, your files stay on this PC";

        /// <summary>
        /// Uses the same division as French but with a point, so 1610612736 bytes gives "1.5 GB".
        /// </summary>
        public override string DiskLow(long freeBytes)
            => "Low disk space on this PC (" + Gigabytes(freeBytes, "GB", '.') + " free): “Free up space” in Settings";

        public override string CatalogRestored
            => "Your Miritia Drive was restored from a backup: this PC is syncing again without deleting anything, and sends back what the drive is missing";

        /// <summary>
        /// The date, when there is one, takes the English "Month day, year" form from Day.
        /// </summary>
        public override string DownloadsRefused(DateTimeOffset? deleteAt)
        {
            const string Start = "Downloads suspended: your paid plan has ended and your Miritia Drive is over the Free plan’s quota. ";
            return Start + (deleteAt is { } deadline
                ? "Free up space or subscribe again before " + Day(deadline, Months, english: true) + ", when what is over the quota will be deleted."
                : "Free up space or subscribe again to open your files.");
        }

        public override string WebViewMissing
            => "The Miritia Drive window needs Microsoft Edge WebView2, which this PC does not have. Sync goes on; install it to open the window.";

        public override string WebViewDownload => "Download WebView2";

        /// <summary>
        /// As in French, an unlisted service key passes through as its raw name.
        /// </summary>
        protected override string ServiceName(string service) => service switch
        {
            "all" => "all services",
            "account" => "Miritia ID",
            "drive" => "Miritia Drive",
            "office" => "online editing",
            "desktop" => "the desktop apps",
            "shares" => "share links",
            "billing" => "payments",
            "mail" => "e-mails",
            _ => service,
        };

        /// <summary>
        /// Two names get a plain " and "; three or more get ", and" before the last, which is the
        /// serial comma.
        /// </summary>
        protected override string Pair => " and ";
        protected override string LastOfMany => ", and ";
        protected override string PossibleDisruption(string services) => "Possible disruption on " + services;
        /// <summary>
        /// These three templates put the names first, so ServiceSentence's capitalization applies
        /// to them, for example "Share links: slowdown in progress".
        /// </summary>
        protected override string Slowdown(string services) => services + ": slowdown in progress";
        protected override string Malfunction(string services) => services + ": malfunction in progress";
        protected override string Outage(string services) => services + ": outage in progress";
        protected override string IncidentResolved(string services) => "The incident on " + services + " is resolved";
        protected override string MaintenancePlanned(string services) => "Maintenance planned on " + services;
        protected override string MaintenanceInProgress(string services) => "Maintenance in progress on " + services;
        protected override string MaintenanceCompleted(string services) => "The maintenance on " + services + " is complete";
    }

    /// <summary>
    /// These are created by static initializers and shared by every caller of For and
    /// ForCurrentCulture; because they hold no mutable state, sharing them is harmless.
    /// </summary>
    public static TrayStrings French { get; } = new FrenchStrings();
    public static TrayStrings English { get; } = new EnglishStrings();
}
