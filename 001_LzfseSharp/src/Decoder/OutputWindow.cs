using System.Buffers;

namespace LzfseSharp.Decoder;

/// <summary>
/// Decoded output staged before it is written to the destination. Buffer[0..end) holds decoded
/// bytes, of which those from the flushed mark on are not written yet. A flush writes them and keeps
/// the last <see cref="HistorySize"/> bytes at the front, since a match may copy from them.
/// </summary>
internal sealed class OutputWindow
{
    // LZFSE matches reach at most 262139 bytes back (LZVN ones 65535).
    private const int HistorySize = 1 << 18;
    private const int WindowSize = 1 << 20;

    private int _end;
    private int _flushed;

    public byte[] Buffer { get; } = ArrayPool<byte>.Shared.Rent(WindowSize);

    public int WritableEnd => Buffer.Length;

    /// <summary>Marks the bytes up to <paramref name="position"/> as decoded.</summary>
    public void Advance(int position) => _end = position;

    /// <summary>Writes the decoded bytes out and slides the window; returns how far it slid.</summary>
    public int Flush(Stream destination)
    {
        FlushRemaining(destination);
        return Slide();
    }

    public async ValueTask<int> FlushAsync(Stream destination, CancellationToken cancellationToken)
    {
        await FlushRemainingAsync(destination, cancellationToken).ConfigureAwait(false);
        return Slide();
    }

    /// <summary>Writes the decoded bytes not written yet.</summary>
    public void FlushRemaining(Stream destination)
    {
        destination.Write(Buffer, _flushed, _end - _flushed);
        _flushed = _end;
    }

    public async ValueTask FlushRemainingAsync(Stream destination, CancellationToken cancellationToken)
    {
        await destination.WriteAsync(Buffer.AsMemory(_flushed, _end - _flushed), cancellationToken).ConfigureAwait(false);
        _flushed = _end;
    }

    public void Return() => ArrayPool<byte>.Shared.Return(Buffer);

    private int Slide()
    {
        var drop = Math.Max(0, _end - HistorySize);
        System.Buffer.BlockCopy(Buffer, drop, Buffer, 0, _end - drop);
        _end -= drop;
        _flushed = _end;
        return drop;
    }
}
