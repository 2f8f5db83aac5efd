using System;

namespace BrareRio.Linux.Engine.CloudFiles;

/// <summary>
/// The file identity a placeholder carries: the drive entry and the version its bytes belong to, in a 32-byte form.
/// </summary>
/// <param name="EntryId">The drive entry the placeholder is the OS image of.</param>
/// <param name="VersionId">The version the placeholder's bytes belong to.</param>
public readonly record struct FileIdentity(Guid EntryId, Guid VersionId)
{
    /// <summary>The serialized length in bytes.</summary>
    public const int Size = 32;

    /// <summary>Writes the big-endian 32-byte form the transfer operations consume.</summary>
    /// <param name="destination">At least <see cref="Size"/> bytes.</param>
    public void Write(Span<byte> destination)
    {
        // A longer span is accepted, and bytes past the 32 written are left untouched.
        if (destination.Length < Size)
            throw new ArgumentException($"the file identity needs {Size} bytes", nameof(destination));
        // EntryId fills bytes 0 to 15 and VersionId bytes 16 to 31, each in big-endian order
        // rather than Guid.ToByteArray's mixed layout.
        if (!EntryId.TryWriteBytes(destination[..16], true, out _) || !VersionId.TryWriteBytes(destination[16..32], true, out _))
            throw new ArgumentException("the file identity could not be written", nameof(destination));
    }

    /// <summary>The serialized form, for the operations and logs that take a byte array.</summary>
    public byte[] ToArray()
    {
        var bytes = new byte[Size];
        Write(bytes);
        return bytes;
    }

    /// <summary>Reads an identity, declining any other length rather than guessing at the layout.</summary>
    /// <param name="source">The serialized form.</param>
    /// <param name="identity">The identity, when the length is exact.</param>
    public static bool TryRead(ReadOnlySpan<byte> source, out FileIdentity identity)
    {
        // Exactly 32 bytes are required. Unlike Write, a longer span is refused too.
        if (source.Length != Size)
        {
            identity = default;
            return false;
        }

        // This uses the same big-endian flag as Write, so ToArray followed by TryRead gives back
        // the same identity.
        identity = new FileIdentity(new Guid(source[..16], true), new Guid(source[16..32], true));
        return true;
    }

    /// <summary>Reads an identity or throws, for a length that is itself the bug.</summary>
    public static FileIdentity Read(ReadOnlySpan<byte> source) =>
        TryRead(source, out var identity) ? identity : throw new ArgumentException($"a file identity is {Size} bytes, not {source.Length}", nameof(source));

    /// <summary>True when the identity names another version than the entry's current one.</summary>
    /// <param name="currentVersionId">The entry's current version.</param>
    public bool IsStaleAgainst(Guid currentVersionId) => VersionId != currentVersionId;
}
