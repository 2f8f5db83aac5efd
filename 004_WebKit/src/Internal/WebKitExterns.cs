/*
 * Declares an internal static class that has no members.
 */
namespace WebKit.Internal;

internal static class WebKitExterns { }
