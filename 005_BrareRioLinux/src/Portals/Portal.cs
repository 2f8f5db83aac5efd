using Tmds.DBus.Protocol;

namespace BrareRio.Linux.Portals;

/// <summary>What every desktop portal call shares: where the portals live and how their failures read.</summary>
public static class Portal
{
    public const string Service = "org.freedesktop.portal.Desktop";
    public const string Path = "/org/freedesktop/portal/desktop";

    /// <summary>
    /// The version a portal interface reports, or <see langword="null"/> when no portal answers
    /// for it.
    /// </summary>
    public static async Task<uint?> VersionAsync(DBusConnection bus, string name)
    {
        ArgumentNullException.ThrowIfNull(bus);
        MessageBuffer call;
        using (var writer = bus.GetMessageWriter())
        {
            writer.WriteMethodCallHeader(Service, Path, "org.freedesktop.DBus.Properties", "Get", "ss");
            writer.WriteString(name);
            writer.WriteString("version");
            call = writer.CreateMessage();
        }

        try
        {
            var version = await bus.CallMethodAsync(call,
                    static (message, _) => message.GetBodyReader().ReadVariantValue())
                .ConfigureAwait(false);
            return version.Type == VariantValueType.UInt32 ? version.GetUInt32() : null;
        }
        catch (Exception exception) when (exception is DBusExceptionBase or InvalidOperationException)
        {
            return null;
        }
    }

    /// <summary>
    /// A failure in a few words for the journal: the D-Bus error name when the other side
    /// answered with one, the exception's type otherwise. Never the message, which can carry paths.
    /// </summary>
    public static string Failure(Exception exception)
    {
        ArgumentNullException.ThrowIfNull(exception);
        return exception is DBusErrorReplyException reply ? reply.ErrorName : exception.GetType().Name;
    }

    /// <summary>Writes portal options as the a{sv} a portal request takes.</summary>
    internal static void WriteOptions(ref MessageWriter writer, IEnumerable<PortalOption> options)
    {
        var dictionary = writer.WriteDictionaryStart();
        foreach (var option in options)
        {
            writer.WriteDictionaryEntryStart();
            writer.WriteString(option.Name);
            switch (option.Value)
            {
                case bool flag:
                    writer.WriteVariantBool(flag);
                    break;
                case string text:
                    writer.WriteVariantString(text);
                    break;
                case IEnumerable<string> texts:
                    writer.WriteSignature("as");
                    writer.WriteArray(texts);
                    break;
                default:
                    throw new ArgumentException("unsupported portal option " + option.Name, nameof(options));
            }
        }

        writer.WriteDictionaryEnd(dictionary);
    }
}
