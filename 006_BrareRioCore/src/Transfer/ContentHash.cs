using System.Security.Cryptography;

namespace BrareRio.Core.Transfer;

/// <summary>A file's content hash as the drive states it (content_hash): the SHA-256 of the whole content.</summary>
public sealed class ContentHash : IDisposable
{
    private readonly IncrementalHash _hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);

    public void Append(ReadOnlySpan<byte> data) => _hash.AppendData(data);

    public byte[] GetHash() => _hash.GetHashAndReset();

    public void Dispose() => _hash.Dispose();
}
