/*
 * Builds the local index for a session: it fills the index, runs a check for a present server
 * folder missing from it, and refills once on the same applier if that check says so, then passes
 * the applier to Settled. A separate loop refreshes item badges on a timer until cancelled,
 * sending problem entries only while failures or a room request exist. Hydration timing constants
 * and a journal note for skipped lines sit alongside.
 */
using System.Diagnostics;
using System.Globalization;
using BrareRio.Core.Api;
using BrareRio.Core.Engine;
using BrareRio.Core.Index;
using BrareRio.Linux.Engine.CloudFiles;
using BrareRio.Linux.Engine.Placeholders;

namespace BrareRio.Linux.Engine;

public sealed partial class SyncService
{
    private sealed partial class Hydrations : IHydrationWatch
    {
        internal static readonly TimeSpan SlowFetch = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Length of the window NoteLeftOut reports, e.g. from 10:00:00 the note ends at 10:01:00.
        /// </summary>
        private static readonly TimeSpan Again = TimeSpan.FromMinutes(1);

        private static void NoteLeftOut(int count, DateTimeOffset from)
        {
            // A zero count writes nothing, so a quiet window leaves no journal line.
            if (count > 0)
            {
                Journal.Note("hydratation", string.Create(CultureInfo.InvariantCulture, $"{count} autres lignes non écrites entre {from.ToLocalTime():HH:mm:ss} et {(from + Again).ToLocalTime():HH:mm:ss}"));
            }
        }
    }

    private sealed record LeftOutCount(LocalIndex Index, string Cursor, string Selection, int Removals, int Count);

    /// <summary>
    /// Remplit l'index, puis le remplit une seconde fois si un dossier présent côté serveur y manque.
    /// </summary>
    private async Task BuildIndexAsync(LocalIndex index, Session session, CancellationToken cancellationToken)
    {
        // Taken before the fill so both the success and failure traces show total elapsed time.
        long started = Stopwatch.GetTimestamp();
        ChangeApplier applier = new(index);
        try
        {
            await FillAsync(session, index, applier, cancellationToken).ConfigureAwait(false);
            // The missing-folder check runs only after the first fill; a second fill is not
            // checked again.
            if (await SettleStraysAsync(session.Client, index, applier, cancellationToken).ConfigureAwait(false))
            {
                Journal.Note("flux", "resynchronisation depuis un instantané : un dossier présent manque à l'index");
                DebugTrace.Note("remplissage", "dossier présent absent de l'index, instantané");
                applier.Restart();
                await FillAsync(session, index, applier, cancellationToken).ConfigureAwait(false);
            }
        }
        catch (Exception exc) when (exc is not OperationCanceledException)
        {
            DebugTrace.Note("remplissage", string.Create(CultureInfo.InvariantCulture, $"échec {exc.GetType().Name} {TracingHandler.Elapsed(started)}"));
            throw;
        }
        DebugTrace.Note("remplissage", string.Create(CultureInfo.InvariantCulture, $"fait {TracingHandler.Elapsed(started)}"));
        Settled(applier);
    }

    /// <summary>
    /// Le rafraîchiseur des badges : pousse les nouveaux badges à l'explorateur tant que ça tourne, sans attendre
    /// la fin d'un transfert.
    /// </summary>
    private async Task CareForAsync(LocalIndex index, ItemBadges badges, CancellationToken cancellationToken)
    {
        try
        {
            using PeriodicTimer tick = new(BadgesEvery);
            // The do-while runs one refresh at once, before the first tick.
            do
            {
                try
                {
                    bool troubled = Status.Tally.Failed > 0 || _roomWanted;
                    if (troubled || badges.Holding)
                    {
                        // Problems is computed only when troubled; a refresh caused only by
                        // Holding gets an empty list.
                        IReadOnlyList<IndexedEntry> problems = troubled ? Problems() : [];
                        await badges.UpdateAsync(problems, id => Safely(() => index.Find(id)), Locale, cancellationToken).ConfigureAwait(false);
                    }
                }
                catch (Exception exc) when (exc is not OutOfMemoryException && (exc is not OperationCanceledException || !cancellationToken.IsCancellationRequested))
                {
                    Journal.Note("explorateur", "badges " + exc.GetType().Name);
                }
            }
            while (await tick.WaitForNextTickAsync(cancellationToken).ConfigureAwait(false));
        }
        catch (OperationCanceledException)
        {
        }
    }
}
