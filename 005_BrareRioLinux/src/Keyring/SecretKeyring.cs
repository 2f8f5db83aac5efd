using System.Collections.Concurrent;
using System.Text;
using BrareRio.Core.Auth;
using BrareRio.Linux.Engine;
using Tmds.DBus.Protocol;

namespace BrareRio.Linux.Keyring;

/// <summary>
/// Secrets kept by the desktop's Secret Service (org.freedesktop.secrets) on the session bus,
/// one item per key, labelled and filed under the credential target. Where the service cannot be
/// reached, a secret is kept in memory for the life of the process instead.
/// </summary>
public sealed class SecretKeyring(string target) : IKeyring
{
    private const string Service = "org.freedesktop.secrets";
    private const string Root = "/org/freedesktop/secrets";
    private const string Collection = Root + "/aliases/default";
    private const string Secret = "org.freedesktop.Secret.";

    private readonly SemaphoreSlim _gate = new(1, 1);
    private readonly ConcurrentDictionary<string, string> _memory = new(StringComparer.Ordinal);
    private DBusConnection? _bus;
    private string? _session;

    /// <summary>Null until first used; then whether the Secret Service answered.</summary>
    public bool? Available { get; private set; }

    public async Task<string?> ReadAsync(string key, CancellationToken cancellationToken)
    {
        var found = await UseAsync(async (bus, session) =>
        {
            var items = await UnlockAsync(bus, await SearchAsync(bus, key).ConfigureAwait(false)).ConfigureAwait(false);
            if (items.Length == 0) return null;
            var call = Call(bus, Root, "Service", "GetSecrets", "aoo", (ref MessageWriter writer) =>
            {
                writer.WriteArray(items);
                writer.WriteObjectPath(session);
            });
            return await bus.CallMethodAsync(call, static (message, _) =>
            {
                // a{o(oayays)}: the item, then its secret as session, parameters, value and type.
                var reader = message.GetBodyReader();
                var end = reader.ReadDictionaryStart();
                while (reader.HasNext(end))
                {
                    reader.AlignStruct();
                    reader.ReadObjectPath();
                    reader.AlignStruct();
                    reader.ReadObjectPath();
                    reader.ReadArrayOfByte();
                    return Encoding.UTF8.GetString(reader.ReadArrayOfByte());
                }

                return null;
            }).ConfigureAwait(false);
        }, cancellationToken).ConfigureAwait(false);
        return found ?? (_memory.TryGetValue(key, out var kept) ? kept : null);
    }

    public async Task WriteAsync(string key, string secret, CancellationToken cancellationToken)
    {
        var stored = await UseAsync(async (bus, session) =>
        {
            // The default collection may be locked; unlocking an unlocked one changes nothing.
            if ((await UnlockAsync(bus, [Collection]).ConfigureAwait(false)).Length == 0) return null;
            await bus.CallMethodAsync(Call(bus, Collection, "Collection", "CreateItem", "a{sv}(oayays)b", (ref MessageWriter writer) =>
            {
                var properties = writer.WriteDictionaryStart();
                writer.WriteDictionaryEntryStart();
                writer.WriteString(Secret + "Item.Label");
                writer.WriteVariantString(target);
                writer.WriteDictionaryEntryStart();
                writer.WriteString(Secret + "Item.Attributes");
                writer.WriteSignature("a{ss}");
                WriteAttributes(ref writer, key);
                writer.WriteDictionaryEnd(properties);
                writer.WriteStructureStart();
                writer.WriteObjectPath(session);
                writer.WriteArray(Array.Empty<byte>());
                writer.WriteArray(Encoding.UTF8.GetBytes(secret));
                writer.WriteString("text/plain; charset=utf8");
                // Replace: an item with the same attributes is overwritten rather than doubled.
                writer.WriteBool(true);
            })).ConfigureAwait(false);
            return secret;
        }, cancellationToken).ConfigureAwait(false);
        if (stored is null) _memory[key] = secret;
        else _memory.TryRemove(key, out _);
    }

    public async Task ClearAsync(string key, CancellationToken cancellationToken)
    {
        _memory.TryRemove(key, out _);
        await UseAsync<string>(async (bus, _) =>
        {
            foreach (var item in await UnlockAsync(bus, await SearchAsync(bus, key).ConfigureAwait(false)).ConfigureAwait(false))
            {
                await bus.CallMethodAsync(Call(bus, item.ToString(), "Item", "Delete", null, null)).ConfigureAwait(false);
            }

            return null;
        }, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Runs one exchange with the service, opening the connection and a plain session the first
    /// time. A service that cannot be reached, or an exchange that fails, gives null.
    /// </summary>
    private async Task<T?> UseAsync<T>(Func<DBusConnection, string, Task<T?>> exchange, CancellationToken cancellationToken)
        where T : class
    {
        await _gate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            if (Available is false) return null;
            if (_bus is null || _session is null)
            {
                _bus?.Dispose();
                _bus = new DBusConnection(DBusAddress.Session ?? throw new InvalidOperationException("no session bus"));
                await _bus.ConnectAsync().ConfigureAwait(false);
                // The plain algorithm: the secret travels as is, over the local bus only.
                var open = Call(_bus, Root, "Service", "OpenSession", "sv", (ref MessageWriter writer) =>
                {
                    writer.WriteString("plain");
                    writer.WriteVariantString(string.Empty);
                });
                _session = await _bus.CallMethodAsync(open, static (message, _) =>
                {
                    var reader = message.GetBodyReader();
                    reader.ReadVariantValue();
                    return reader.ReadObjectPathAsString();
                }).ConfigureAwait(false);
                Available = true;
            }

            return await exchange(_bus, _session).ConfigureAwait(false);
        }
        catch (Exception exception) when (exception is DBusExceptionBase or InvalidOperationException or IOException
                                              or System.Net.Sockets.SocketException)
        {
            Journal.Note("trousseau", exception is DBusErrorReplyException reply ? reply.ErrorName : exception.GetType().Name);
            // Only a service never reached is given up on; a failed exchange is retried next time.
            if (_session is null)
            {
                Available = false;
                _bus?.Dispose();
                _bus = null;
            }

            return null;
        }
        finally
        {
            _gate.Release();
        }
    }

    private async Task<ObjectPath[]> SearchAsync(DBusConnection bus, string key)
    {
        var call = Call(bus, Root, "Service", "SearchItems", "a{ss}", (ref MessageWriter writer) => WriteAttributes(ref writer, key));
        // Unlocked items first, then the locked ones: both are candidates once unlocked.
        return await bus.CallMethodAsync(call, static (message, _) =>
        {
            var reader = message.GetBodyReader();
            return (ObjectPath[])[.. reader.ReadArrayOfObjectPath(), .. reader.ReadArrayOfObjectPath()];
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// The objects among <paramref name="paths"/> that are unlocked once asked, going through the
    /// service's prompt when it wants one. A dismissed prompt unlocks nothing.
    /// </summary>
    private static async Task<ObjectPath[]> UnlockAsync(DBusConnection bus, ObjectPath[] paths)
    {
        if (paths.Length == 0) return paths;
        var call = Call(bus, Root, "Service", "Unlock", "ao", (ref MessageWriter writer) => writer.WriteArray(paths));
        var (unlocked, prompt) = await bus.CallMethodAsync(call, static (message, _) =>
        {
            var reader = message.GetBodyReader();
            return (reader.ReadArrayOfObjectPath(), reader.ReadObjectPathAsString());
        }).ConfigureAwait(false);
        if (prompt == "/") return unlocked;

        var completed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        using var watch = await bus.WatchSignalAsync(Service, prompt, Secret + "Prompt", "Completed",
                static (message, _) => message.GetBodyReader().ReadBool(),
                dismissed =>
                {
                    if (dismissed.HasValue) completed.TrySetResult(!dismissed.Value);
                    else completed.TrySetResult(false);
                },
                ObserverFlags.None, false)
            .ConfigureAwait(false);
        await bus.CallMethodAsync(Call(bus, prompt, "Prompt", "Prompt", "s", (ref MessageWriter writer) => writer.WriteString(string.Empty))).ConfigureAwait(false);

        return await completed.Task.ConfigureAwait(false) ? paths : [];
    }

    private static MessageBuffer Call(DBusConnection bus, string path, string iface, string member, string? signature,
        Writing? body)
    {
        var writer = bus.GetMessageWriter();
        try
        {
            writer.WriteMethodCallHeader(Service, path, Secret + iface, member, signature);
            body?.Invoke(ref writer);
            return writer.CreateMessage();
        }
        finally
        {
            writer.Dispose();
        }
    }

    private delegate void Writing(ref MessageWriter writer);

    /// <summary>The attributes an item is found by: the credential target and the key.</summary>
    private void WriteAttributes(ref MessageWriter writer, string key)
    {
        var attributes = writer.WriteDictionaryStart();
        writer.WriteDictionaryEntryStart();
        writer.WriteString("service");
        writer.WriteString(target);
        writer.WriteDictionaryEntryStart();
        writer.WriteString("account");
        writer.WriteString(key);
        writer.WriteDictionaryEnd(attributes);
    }
}
