// Part of the stand-in for WiX DTF's cabinet reader: MSZIP decoding. Each data block is "CK" followed by a
// deflate stream (RFC 1951) whose back-references may reach into the previous blocks' last 32 KiB, so the
// decoder keeps that window between blocks (System.IO.Compression cannot be given a preset dictionary).
namespace Microsoft.Deployment.Compression.Cab;

internal sealed class MsZipInflater
{
    private const int WindowSize = 32768;

    private static readonly short[] LengthBase = { 3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31, 35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258 };
    private static readonly short[] LengthExtra = { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0 };
    private static readonly short[] DistBase = { 1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193, 257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577 };
    private static readonly short[] DistExtra = { 0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13 };
    private static readonly byte[] CodeLengthOrder = { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

    private readonly byte[] _window = new byte[WindowSize];
    private int _windowLength;

    private byte[] _in = Array.Empty<byte>();
    private int _inPos;
    private int _bitBuf;
    private int _bitCount;
    private byte[] _out = Array.Empty<byte>();
    private int _outPos;

    private sealed class Huffman
    {
        public readonly short[] Count = new short[16];
        public readonly short[] Symbol;
        public Huffman(int symbols) => Symbol = new short[symbols];
    }

    /// <summary>Decodes one MSZIP block into its <paramref name="unpackedSize"/> bytes.</summary>
    public byte[] Inflate(byte[] block, int unpackedSize)
    {
        if (block.Length < 2 || block[0] != (byte)'C' || block[1] != (byte)'K')
            throw new InvalidDataException("An MSZIP block does not start with its CK signature.");
        _in = block;
        _inPos = 2;
        _bitBuf = 0;
        _bitCount = 0;
        // The output starts with the window, so back-references into earlier blocks are plain copies.
        _out = new byte[_windowLength + unpackedSize];
        Buffer.BlockCopy(_window, 0, _out, 0, _windowLength);
        _outPos = _windowLength;

        bool last;
        do
        {
            last = Bits(1) == 1;
            switch (Bits(2))
            {
                case 0: Stored(); break;
                case 1: Codes(FixedLengths.Value.lengths, FixedLengths.Value.distances); break;
                case 2: Dynamic(); break;
                default: throw new InvalidDataException("Invalid deflate block type.");
            }
        } while (!last);

        if (_outPos != _out.Length)
            throw new InvalidDataException("An MSZIP block decodes to a size other than the one stored.");
        byte[] result = _out[_windowLength..];
        int keep = Math.Min(WindowSize, _outPos);
        Buffer.BlockCopy(_out, _outPos - keep, _window, 0, keep);
        _windowLength = keep;
        return result;
    }

    private int Bits(int need)
    {
        int value = _bitBuf;
        while (_bitCount < need)
        {
            if (_inPos == _in.Length)
                throw new InvalidDataException("An MSZIP block ends too early.");
            value |= _in[_inPos++] << _bitCount;
            _bitCount += 8;
        }
        _bitBuf = value >> need;
        _bitCount -= need;
        return value & ((1 << need) - 1);
    }

    private void Put(byte value)
    {
        if (_outPos == _out.Length)
            throw new InvalidDataException("An MSZIP block decodes to more than its stored size.");
        _out[_outPos++] = value;
    }

    private void Stored()
    {
        _bitBuf = 0;
        _bitCount = 0;
        if (_inPos + 4 > _in.Length)
            throw new InvalidDataException("An MSZIP block ends too early.");
        int len = _in[_inPos] | (_in[_inPos + 1] << 8);
        int nlen = _in[_inPos + 2] | (_in[_inPos + 3] << 8);
        _inPos += 4;
        if (len != (~nlen & 0xFFFF) || _inPos + len > _in.Length)
            throw new InvalidDataException("Invalid stored deflate block.");
        for (int i = 0; i < len; i++)
            Put(_in[_inPos++]);
    }

    private static Huffman Build(ReadOnlySpan<short> lengths, int symbols)
    {
        var h = new Huffman(symbols);
        for (int s = 0; s < lengths.Length; s++)
            h.Count[lengths[s]]++;
        var offsets = new short[16];
        for (int len = 1; len < 15; len++)
            offsets[len + 1] = (short)(offsets[len] + h.Count[len]);
        for (int s = 0; s < lengths.Length; s++)
            if (lengths[s] != 0)
                h.Symbol[offsets[lengths[s]]++] = (short)s;
        return h;
    }

    private int Decode(Huffman h)
    {
        int code = 0, first = 0, index = 0;
        for (int len = 1; len <= 15; len++)
        {
            code |= Bits(1);
            int count = h.Count[len];
            if (code - count < first)
                return h.Symbol[index + (code - first)];
            index += count;
            first = (first + count) << 1;
            code <<= 1;
        }
        throw new InvalidDataException("Invalid deflate Huffman code.");
    }

    private void Codes(Huffman lengths, Huffman distances)
    {
        while (true)
        {
            int symbol = Decode(lengths);
            if (symbol < 256)
            {
                Put((byte)symbol);
                continue;
            }
            if (symbol == 256)
                return;
            symbol -= 257;
            if (symbol >= 29)
                throw new InvalidDataException("Invalid deflate length code.");
            int length = LengthBase[symbol] + Bits(LengthExtra[symbol]);
            int distSymbol = Decode(distances);
            if (distSymbol >= 30)
                throw new InvalidDataException("Invalid deflate distance code.");
            int distance = DistBase[distSymbol] + Bits(DistExtra[distSymbol]);
            if (distance > _outPos)
                throw new InvalidDataException("A deflate distance reaches before the window.");
            for (int i = 0; i < length; i++)
                Put(_out[_outPos - distance]);
        }
    }

    private static readonly Lazy<(Huffman lengths, Huffman distances)> FixedLengths = new(() =>
    {
        var lengths = new short[288];
        for (int s = 0; s < 288; s++)
            lengths[s] = (short)(s < 144 ? 8 : s < 256 ? 9 : s < 280 ? 7 : 8);
        var distances = new short[30];
        Array.Fill(distances, (short)5);
        return (Build(lengths, 288), Build(distances, 30));
    });

    private void Dynamic()
    {
        int nlen = Bits(5) + 257, ndist = Bits(5) + 1, ncode = Bits(4) + 4;
        if (nlen > 286 || ndist > 30)
            throw new InvalidDataException("Invalid deflate code counts.");
        var lengths = new short[nlen + ndist];
        var codeLengths = new short[19];
        for (int i = 0; i < ncode; i++)
            codeLengths[CodeLengthOrder[i]] = (short)Bits(3);
        var codeHuffman = Build(codeLengths, 19);

        for (int index = 0; index < nlen + ndist;)
        {
            int symbol = Decode(codeHuffman);
            if (symbol < 16)
            {
                lengths[index++] = (short)symbol;
                continue;
            }
            short repeatValue = 0;
            int repeat;
            if (symbol == 16)
            {
                if (index == 0)
                    throw new InvalidDataException("A deflate length repeat has nothing to repeat.");
                repeatValue = lengths[index - 1];
                repeat = 3 + Bits(2);
            }
            else
            {
                repeat = symbol == 17 ? 3 + Bits(3) : 11 + Bits(7);
            }
            if (index + repeat > nlen + ndist)
                throw new InvalidDataException("Too many deflate code lengths.");
            while (repeat-- > 0)
                lengths[index++] = repeatValue;
        }

        Codes(Build(lengths.AsSpan(0, nlen), nlen), Build(lengths.AsSpan(nlen, ndist), ndist));
    }
}
