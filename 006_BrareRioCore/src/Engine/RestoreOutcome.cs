namespace BrareRio.Core.Engine;

/// <summary>
/// What a re-walk did once it found out the catalogue had been restored.
///
/// The two counts answer different questions, so they are kept separate rather than
/// summed. <see cref="Kept"/> counts released records that were known to the local
/// disk. <see cref="Reopened"/> counts files whose content differed from what was last
/// synced, and whose local location was therefore cleared.
/// </summary>
public readonly record struct RestoreOutcome(int Kept, int Reopened);
