/*
 * Declares an empty internal static class for GObject internals.
 */
namespace GObject.Internal;

internal static class AffirmationHelper { }
