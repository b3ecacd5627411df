using LzfseSharp.Extensions;

namespace LzfseSharp.Fse;

/// <summary>
/// Bit reader for an FSE payload. The encoder writes the payload forwards, so it is read backwards:
/// from the end of the payload towards its start, the newest bits at the top of the accumulator.
/// Init and Flush return a status (0 ok, -1 error) and the new buffer position.
/// </summary>
internal struct FseInStream
{
    public ulong Accum;
    public int AccumNBits;

    /// <summary>
    /// Loads the last 8 bytes before <paramref name="bufPtr"/> (7 when <paramref name="nbits"/> is 0);
    /// <paramref name="nbits"/> (-7..0) tells how many bits of the last byte are padding.
    /// </summary>
    public (int Status, int BufferPtr) Init(int nbits, int bufPtr, int bufStart, ReadOnlySpan<byte> source)
    {
        if (nbits != 0)
        {
            if (bufPtr < bufStart + 8)
            {
                return (-1, bufPtr);
            }

            bufPtr -= 8;
            Accum = source.ReadUInt64LE(bufPtr, 8);
            AccumNBits = nbits + 64;
        }
        else
        {
            if (bufPtr < bufStart + 7)
            {
                return (-1, bufPtr);
            }

            bufPtr -= 7;
            Accum = source.ReadUInt64LE(bufPtr, 7);
            AccumNBits = nbits + 56;
        }

        if (AccumNBits < 56 || AccumNBits >= 64 || (Accum >> AccumNBits) != 0)
        {
            return (-1, bufPtr);
        }

        return (0, bufPtr);
    }

    /// <summary>
    /// Refills the accumulator with whole bytes so it holds at least 56 bits; it may not read below
    /// <paramref name="bufStart"/>.
    /// </summary>
    public (int Status, int BufferPtr) Flush(int bufPtr, int bufStart, ReadOnlySpan<byte> source)
    {
        var nbits = (63 - AccumNBits) & -8;
        var buf = bufPtr - (nbits >> 3);

        if (buf < bufStart)
        {
            return (-1, bufPtr);
        }

        var incoming = source.ReadUInt64LE(buf, nbits >> 3);
        Accum = (Accum << nbits) | incoming;
        AccumNBits += nbits;

        return (0, buf);
    }

    /// <summary>Takes the top <paramref name="n"/> bits of the accumulator.</summary>
    public ulong Pull(int n)
    {
        AccumNBits -= n;
        var result = Accum >> AccumNBits;
        Accum &= (1UL << AccumNBits) - 1;
        return result;
    }
}
