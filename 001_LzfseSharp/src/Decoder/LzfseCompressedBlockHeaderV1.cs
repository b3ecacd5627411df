using LzfseSharp.Extensions;

namespace LzfseSharp.Decoder;

/// <summary>
/// Header of an LZFSE compressed block. A bvx1 block stores it as is (772 bytes); a bvx2 block
/// stores it packed (see <see cref="DecodeV2"/>) and is unpacked into this form.
/// </summary>
internal struct LzfseCompressedBlockHeaderV1
{
    // Size of the stored v1 header: 770 bytes of fields padded to a multiple of 4.
    public const int Size = 772;

    // Fixed part of the v2 header: magic, raw size and three packed 64-bit words.
    public const int V2FixedSize = 32;

    public uint Magic;
    public uint NRawBytes;
    public uint NPayloadBytes;
    public uint NLiterals;
    public uint NMatches;
    public uint NLiteralPayloadBytes;
    public uint NLmdPayloadBytes;
    public int LiteralBits;
    public ushort[] LiteralState;
    public int LmdBits;
    public ushort LState;
    public ushort MState;
    public ushort DState;
    public ushort[] LFreq;
    public ushort[] MFreq;
    public ushort[] DFreq;
    public ushort[] LiteralFreq;

    private static LzfseCompressedBlockHeaderV1 Create() => new()
    {
        LiteralState = new ushort[4],
        LFreq = new ushort[LzfseConstants.LSymbols],
        MFreq = new ushort[LzfseConstants.MSymbols],
        DFreq = new ushort[LzfseConstants.DSymbols],
        LiteralFreq = new ushort[LzfseConstants.LiteralSymbols],
    };

    /// <summary>Reads a stored v1 header (<see cref="Size"/> bytes at <paramref name="position"/>).</summary>
    public static LzfseCompressedBlockHeaderV1 ReadV1(ReadOnlySpan<byte> source, int position)
    {
        var h = Create();
        var src = source.Slice(position, Size);

        h.Magic = src.ReadUInt32LE(0);
        h.NRawBytes = src.ReadUInt32LE(4);
        h.NPayloadBytes = src.ReadUInt32LE(8);
        h.NLiterals = src.ReadUInt32LE(12);
        h.NMatches = src.ReadUInt32LE(16);
        h.NLiteralPayloadBytes = src.ReadUInt32LE(20);
        h.NLmdPayloadBytes = src.ReadUInt32LE(24);
        h.LiteralBits = (int)src.ReadUInt32LE(28);

        for (var i = 0; i < 4; i++)
        {
            h.LiteralState[i] = src.ReadUInt16LE(32 + 2 * i);
        }

        h.LmdBits = (int)src.ReadUInt32LE(40);
        h.LState = src.ReadUInt16LE(44);
        h.MState = src.ReadUInt16LE(46);
        h.DState = src.ReadUInt16LE(48);

        var offset = 50;

        foreach (var freq in new[] { h.LFreq, h.MFreq, h.DFreq, h.LiteralFreq })
        {
            for (var i = 0; i < freq.Length; i++, offset += 2)
            {
                freq[i] = src.ReadUInt16LE(offset);
            }
        }

        return h;
    }

    /// <summary>Size of the v2 header at <paramref name="position"/>, fixed part plus frequency tables.</summary>
    public static uint V2HeaderSize(ReadOnlySpan<byte> source, int position)
        => (uint)source.ReadUInt64LE(position + 24);

    /// <summary>
    /// Unpacks a v2 header of <paramref name="headerSize"/> bytes into v1 form; returns 0, or -1 when
    /// the frequency tables do not fill the header exactly.
    /// </summary>
    public static int DecodeV2(ReadOnlySpan<byte> source, int position, int headerSize, out LzfseCompressedBlockHeaderV1 h)
    {
        h = Create();

        var v0 = source.ReadUInt64LE(position + 8);
        var v1 = source.ReadUInt64LE(position + 16);
        var v2 = source.ReadUInt64LE(position + 24);

        h.Magic = LzfseConstants.CompressedV1BlockMagic;
        h.NRawBytes = source.ReadUInt32LE(position + 4);

        h.NLiterals = GetField(v0, 0, 20);
        h.NLiteralPayloadBytes = GetField(v0, 20, 20);
        h.NMatches = GetField(v0, 40, 20);
        h.LiteralBits = (int)GetField(v0, 60, 3) - 7;

        for (var i = 0; i < 4; i++)
        {
            h.LiteralState[i] = (ushort)GetField(v1, 10 * i, 10);
        }

        h.NLmdPayloadBytes = GetField(v1, 40, 20);
        h.LmdBits = (int)GetField(v1, 60, 3) - 7;

        h.LState = (ushort)GetField(v2, 32, 10);
        h.MState = (ushort)GetField(v2, 42, 10);
        h.DState = (ushort)GetField(v2, 52, 10);

        h.NPayloadBytes = h.NLiteralPayloadBytes + h.NLmdPayloadBytes;

        if (headerSize < V2FixedSize)
        {
            return -1;
        }

        // No frequency tables: they were omitted and stay zero.
        if (headerSize == V2FixedSize)
        {
            return 0;
        }

        // The tables follow as one run of variable-length codes, least significant bit first:
        // L, M, D, then literal frequencies.
        var src = position + V2FixedSize;
        var srcEnd = position + headerSize;
        uint accum = 0;
        var accumNBits = 0;

        foreach (var freq in new[] { h.LFreq, h.MFreq, h.DFreq, h.LiteralFreq })
        {
            for (var i = 0; i < freq.Length; i++)
            {
                while (src < srcEnd && accumNBits + 8 <= 32)
                {
                    accum |= (uint)source[src] << accumNBits;
                    accumNBits += 8;
                    src++;
                }

                freq[i] = DecodeFreqValue(accum, out var nbits);

                if (nbits > accumNBits)
                {
                    return -1;
                }

                accum >>= nbits;
                accumNBits -= nbits;
            }
        }

        // The codes must end exactly at the end of the header.
        if (accumNBits >= 8 || src != srcEnd)
        {
            return -1;
        }

        return 0;
    }

    /// <summary>
    /// Checks that the states lie in their tables and the frequencies fit them, and that the
    /// literals fit the literal buffer; returns 0 when the header is usable.
    /// </summary>
    public readonly int Check()
    {
        if (LiteralState[0] >= LzfseConstants.LiteralStates || LiteralState[1] >= LzfseConstants.LiteralStates
            || LiteralState[2] >= LzfseConstants.LiteralStates || LiteralState[3] >= LzfseConstants.LiteralStates
            || LState >= LzfseConstants.LStates || MState >= LzfseConstants.MStates || DState >= LzfseConstants.DStates
            || NLiterals > LzfseConstants.LiteralsPerBlock)
        {
            return -1;
        }

        if (SumOf(LFreq) > LzfseConstants.LStates || SumOf(MFreq) > LzfseConstants.MStates
            || SumOf(DFreq) > LzfseConstants.DStates || SumOf(LiteralFreq) > LzfseConstants.LiteralStates)
        {
            return -1;
        }

        return 0;
    }

    private static int SumOf(ushort[] freq)
    {
        var sum = 0;

        foreach (var f in freq)
        {
            sum += f;
        }

        return sum;
    }

    private static uint GetField(ulong v, int offset, int nbits) => (uint)((v >> offset) & ((1UL << nbits) - 1));

    // One frequency code: 2 bits for 0 and 1, 3 bits for 2 and 3, 5 bits for 4..7, 8 bits for
    // 8..23 and 14 bits for 24..1047.
    private static ushort DecodeFreqValue(uint bits, out int nbits)
    {
        if ((bits & 1) == 0)
        {
            nbits = 2;
            return (ushort)((bits >> 1) & 1);
        }

        if ((bits & 2) == 0)
        {
            nbits = 3;
            return (ushort)(2 + ((bits >> 2) & 1));
        }

        if ((bits & 4) == 0)
        {
            nbits = 5;
            return (ushort)(4 + ((bits >> 3) & 3));
        }

        if ((bits & 8) == 0)
        {
            nbits = 8;
            return (ushort)(8 + ((bits >> 4) & 0xf));
        }

        nbits = 14;
        return (ushort)(24 + ((bits >> 4) & 0x3ff));
    }
}
