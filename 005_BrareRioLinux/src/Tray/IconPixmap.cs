namespace BrareRio.Linux.Tray;

/// <summary>One raster shape of a tray icon.</summary>
/// <remarks>
/// One ARGB byte string per shape, row after row with no padding, with the
/// alpha byte first in every pixel.
/// </remarks>
public sealed record IconPixmap(int Width, int Height, byte[] Argb)
{
    /// <summary>Reorders an RGBA raster, whose rows may be padded to <paramref name="stride"/>, into ARGB.</summary>
    public static IconPixmap FromRgba(int width, int height, ReadOnlySpan<byte> rgba, int stride)
    {
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(width);
        ArgumentOutOfRangeException.ThrowIfNegativeOrZero(height);
        // Each row must hold at least width * 4 bytes. Bytes beyond that are padding and are
        // skipped.
        ArgumentOutOfRangeException.ThrowIfLessThan(stride, width * 4);

        var argb = new byte[width * height * 4];
        for (var row = 0; row < height; row += 1)
        {
            var source = rgba.Slice(row * stride, width * 4);
            for (var column = 0; column < width; column += 1)
            {
                var at = column * 4;
                var to = (row * width + column) * 4;
                // Alpha moves to the front: RGBA (10, 20, 30, 255) becomes ARGB (255, 10, 20, 30).
                argb[to]     = source[at + 3];
                argb[to + 1] = source[at];
                argb[to + 2] = source[at + 1];
                argb[to + 3] = source[at + 2];
            }
        }

        return new IconPixmap(width, height, argb);
    }
}
