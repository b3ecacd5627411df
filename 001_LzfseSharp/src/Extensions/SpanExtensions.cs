using System.Buffers.Binary;

namespace LzfseSharp.Extensions;

/// <summary>
/// Little-endian reads from the compressed source; LZFSE stores every multi-byte field little-endian.
/// </summary>
internal static class SpanExtensions
{
    public static uint ReadUInt32LE(this ReadOnlySpan<byte> source, int position)
        => BinaryPrimitives.ReadUInt32LittleEndian(source.Slice(position, 4));

    public static ushort ReadUInt16LE(this ReadOnlySpan<byte> source, int position)
        => BinaryPrimitives.ReadUInt16LittleEndian(source.Slice(position, 2));

    public static ulong ReadUInt64LE(this ReadOnlySpan<byte> source, int position)
        => BinaryPrimitives.ReadUInt64LittleEndian(source.Slice(position, 8));

    // Reads only the given number of bytes (0 to 8), so a read never runs past the bytes it needs.
    public static ulong ReadUInt64LE(this ReadOnlySpan<byte> source, int position, int count)
    {
        ulong value = 0;

        for (var i = count - 1; i >= 0; i--)
        {
            value = (value << 8) | source[position + i];
        }

        return value;
    }
}
