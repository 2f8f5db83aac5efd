/*
 * Declares an empty internal static class in the GLib namespace.
 */
namespace GLib;

internal static class AbiStructExtension { }
