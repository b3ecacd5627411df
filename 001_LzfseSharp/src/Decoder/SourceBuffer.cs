using System.Buffers;

namespace LzfseSharp.Decoder;

/// <summary>
/// Compressed input staged from the source stream. Data[Position..Available) is unread. An LZFSE
/// block is decoded only when it is present in full, so the buffer grows to hold the largest block.
/// </summary>
internal sealed class SourceBuffer
{
    private const int InitialSize = 1 << 16;

    public byte[] Data { get; private set; } = ArrayPool<byte>.Shared.Rent(InitialSize);

    public int Available { get; private set; }

    public int Position { get; set; }

    /// <summary>Reads more input after the unread bytes; false when the stream has no more.</summary>
    public bool Fill(Stream source)
    {
        MakeRoom();
        var read = source.Read(Data, Available, Data.Length - Available);
        Available += read;
        return read > 0;
    }

    public async ValueTask<bool> FillAsync(Stream source, CancellationToken cancellationToken)
    {
        MakeRoom();
        var read = await source.ReadAsync(Data.AsMemory(Available), cancellationToken).ConfigureAwait(false);
        Available += read;
        return read > 0;
    }

    public void Return() => ArrayPool<byte>.Shared.Return(Data);

    // Moves the unread bytes to the front (Position becomes 0) and doubles the buffer when they fill it.
    private void MakeRoom()
    {
        var unread = Available - Position;
        Buffer.BlockCopy(Data, Position, Data, 0, unread);
        Available = unread;
        Position = 0;

        if (Available == Data.Length)
        {
            var larger = ArrayPool<byte>.Shared.Rent(Data.Length * 2);
            Buffer.BlockCopy(Data, 0, larger, 0, Available);
            ArrayPool<byte>.Shared.Return(Data);
            Data = larger;
        }
    }
}
