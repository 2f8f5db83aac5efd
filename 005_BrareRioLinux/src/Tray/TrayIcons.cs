/*
 * Turns the icon pack into tray pixmaps. Load reads one .ico file per state name and calls Frames,
 * which walks the icon directory and passes each embedded image to Png. Png accepts only 8-bit,
 * non-interlaced RGB or RGBA PNG streams: it joins the IDAT data, inflates it, undoes the row
 * filters and hands an unpadded RGBA raster to IconPixmap.FromRgba to be reordered into ARGB. A
 * file that fails with an I/O, access or data error is journaled and its state gets an empty list.
 */
using System.Buffers.Binary;
using System.IO.Compression;
using BrareRio.Linux.Engine;

namespace BrareRio.Linux.Tray;

/// <summary>The icon pack as images the notifier can draw.</summary>
public static class TrayIcons
{
    /// <summary>The widest frame handed to the notifier.</summary>
    public const int Largest = 64;

    /// <summary>
    /// Every state's image, one shape per icon file of the same
    /// name. A folder that does not hold a state loads an empty list.
    /// </summary>
    public static IReadOnlyDictionary<string, IReadOnlyList<IconPixmap>> Load(string folder)
    {
        ArgumentException.ThrowIfNullOrEmpty(folder);

        var pack = new Dictionary<string, IReadOnlyList<IconPixmap>>(StringComparer.Ordinal);
        foreach (var state in States)
        {
            try
            {
                pack[state] = Frames(File.ReadAllBytes(Path.Combine(folder, state + ".ico")));
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or InvalidDataException)
            {
                Journal.Note("tray", exception);
                // Storing an empty list rather than leaving the key out gives every name in States
                // an entry.
                pack[state] = [];
            }
        }

        return pack;
    }

    /// <summary>
    /// The shapes an icon file is drawn from, smallest first.
    /// </summary>
    /// <exception cref="InvalidDataException">Not a decodable icon file.</exception>
    public static IReadOnlyList<IconPixmap> Frames(ReadOnlySpan<byte> ico)
    {
        // The icon header is 6 bytes: reserved, type, then image count; type 1 marks an icon.
        if (ico.Length < 6 || BinaryPrimitives.ReadUInt16LittleEndian(ico[2..]) != 1)
        {
            throw new InvalidDataException("not an icon file");
        }

        var count = BinaryPrimitives.ReadUInt16LittleEndian(ico[4..]);
        var shapes = new List<IconPixmap>();
        for (var index = 0; index < count; index += 1)
        {
            // Directory entries are 16 bytes each after the header, so entry 2 starts at 6 + 2 *
            // 16 = 38.
            var entry = 6 + index * 16;
            if (entry + 16 > ico.Length)
            {
                throw new InvalidDataException("truncated icon directory");
            }

            // Bytes 8 to 11 of an entry hold the image's length, and bytes 12 to 15 its offset in
            // the file.
            var bytes = BinaryPrimitives.ReadInt32LittleEndian(ico[(entry + 8)..]);
            var offset = BinaryPrimitives.ReadInt32LittleEndian(ico[(entry + 12)..]);
            // The sum is taken as long so that a large offset plus length cannot wrap past the
            // file-size check.
            if (bytes <= 0 || offset < 0 || (long)offset + bytes > ico.Length)
            {
                throw new InvalidDataException("frame out of the file");
            }

            // Entries that are not PNG streams make Png return null and are skipped, as are frames
            // wider than Largest.
            var shape = Png(ico.Slice(offset, bytes));
            if (shape is not null && shape.Width <= Largest)
            {
                shapes.Add(shape);
            }
        }

        shapes.Sort((a, b) => a.Width.CompareTo(b.Width));

        return shapes;
    }

    /// <summary>Every state the runner can ask the notifier to show.</summary>
    /// <remarks>One icon file of the same name apiece.</remarks>
    public static readonly IReadOnlyList<string> States =
        ["up-to-date", "working", "paused", "offline", "error", "signed-out"];

    /// <summary>
    /// The eight-byte signature that opens every PNG stream.
    /// </summary>
    private static readonly byte[] Signature = [137, 80, 78, 71, 13, 10, 26, 10];

    /// <summary>
    /// The raster of a PNG stream, or <see langword="null"/> for a stream this
    /// decoder cannot unpack.
    /// </summary>
    internal static IconPixmap? Png(ReadOnlySpan<byte> png)
    {
        if (!png.StartsWith(Signature))
        {
            return null;
        }

        int width = 0, height = 0, channels = 0;
        using var data = new MemoryStream();
        // Each chunk costs 12 bytes beyond its data: a 4-byte length, a 4-byte type and a 4-byte
        // CRC after the data.
        for (var start = Signature.Length; start + 12 <= png.Length;)
        {
            var length = BinaryPrimitives.ReadInt32BigEndian(png[start..]);
            // Widening to long keeps a huge length from overflowing the bounds check.
            if (length < 0 || start + 12L + length > png.Length)
            {
                return null;
            }

            var type = png.Slice(start + 4, 4);
            var chunk = png.Slice(start + 8, length);
            if (type.SequenceEqual("IHDR"u8))
            {
                width = BinaryPrimitives.ReadInt32BigEndian(chunk);
                height = BinaryPrimitives.ReadInt32BigEndian(chunk[4..]);
                // Byte 8 is the bit depth, byte 9 the colour type (2 is RGB, 6 is RGBA) and byte
                // 12 the interlace method. Any other combination leaves channels at 0, and the
                // stream is rejected.
                channels = chunk[8] is 8
                    ? chunk[9] switch
                    {
                        2 when chunk[12] is 0 => 3,
                        6 when chunk[12] is 0 => 4,
                        _ => 0,
                    }
                    : 0;
                if (channels is 0 || width is <= 0 or > 1024 || height is <= 0 or > 1024)
                {
                    return null;
                }
            }
            else if (type.SequenceEqual("IDAT"u8))
            {
                data.Write(chunk);
            }
            else if (type.SequenceEqual("IEND"u8))
            {
                break;
            }

            // The image data may be split across several IDAT chunks; they are joined before inflating.
            start += 12 + length;
        }

        // A stream with no IHDR chunk still has channels at 0.
        if (channels is 0)
        {
            return null;
        }

        var stride = width * channels;
        // Every row carries a leading filter byte. A 16×16 RGBA image has a stride of 64, so it
        // needs 65 × 16 = 1040 bytes.
        var filtered = new byte[(stride + 1) * height];
        data.Position = 0;
        using (var inflate = new ZLibStream(data, CompressionMode.Decompress))
        {
            // Too little inflated data makes ReadExactly throw EndOfStreamException, which is an
            // IOException that Load catches.
            inflate.ReadExactly(filtered);
        }

        var rgba = new byte[width * height * 4];
        // It starts zeroed, so the first row is unfiltered against a row of zeros, as PNG
        // requires. Swapping the buffers after each row makes the row just decoded the next one's
        // previous row.
        var previous = new byte[stride];
        var line = new byte[stride];
        for (var row = 0; row < height; row += 1)
        {
            var filter = filtered[row * (stride + 1)];
            filtered.AsSpan(row * (stride + 1) + 1, stride).CopyTo(line);
            Unfilter(filter, line, previous, channels);
            for (var column = 0; column < width; column += 1)
            {
                var at = (row * width + column) * 4;
                rgba[at] = line[column * channels];
                rgba[at + 1] = line[column * channels + 1];
                rgba[at + 2] = line[column * channels + 2];
                // RGB pixels get an opaque alpha of 255.
                rgba[at + 3] = channels is 4 ? line[column * channels + 3] : (byte)255;
            }

            (line, previous) = (previous, line);
        }

        return IconPixmap.FromRgba(width, height, rgba, width * 4);
    }

    /// <summary>Reverses one of the five PNG row filters in place.</summary>
    private static void Unfilter(byte filter, byte[] line, byte[] previous, int bpp)
    {
        for (var index = 0; index < line.Length; index += 1)
        {
            // Bytes within the first pixel have no left neighbour and count it as 0. Here bpp
            // equals channels because the depth is 8 bits.
            var left = index < bpp ? 0 : line[index - bpp];
            var above = previous[index];
            var upLeft = index < bpp ? 0 : previous[index - bpp];
            // Undoing the filter in place works because left always reads bytes of this row that
            // are already restored. Filter 3 averages in int, so left + above cannot wrap before
            // the halving.
            line[index] = filter switch
            {
                0 => line[index],
                1 => (byte)(line[index] + left),
                2 => (byte)(line[index] + above),
                3 => (byte)(line[index] + (left + above) / 2),
                4 => (byte)(line[index] + Paeth(left, above, upLeft)),
                _ => throw new InvalidDataException("unknown PNG filter"),
            };
        }
    }

    private static int Paeth(int a, int b, int c)
    {
        // With a = 10, b = 20 and c = 15, the estimate is 15 and the distances are 5, 5 and 0, so
        // c wins. Ties go to a first, then to b.
        var estimate = a + b - c;
        var distanceToA = Math.Abs(estimate - a);
        var distanceToB = Math.Abs(estimate - b);
        var distanceToC = Math.Abs(estimate - c);
        if (distanceToA <= distanceToB && distanceToA <= distanceToC)
        {
            return a;
        }

        return distanceToB <= distanceToC ? b : c;
    }
}
