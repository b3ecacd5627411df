using LzfseSharp.Decoder;
using LzfseSharp.Extensions;
using LzfseSharp.Fse;

namespace LzfseSharp;

public static partial class LzfseDecoder
{
    private const int StatusOk = 0;
    private const int StatusSourceEmpty = -1;
    private const int StatusDestinationFull = -2;
    private const int StatusError = -3;

    private static readonly byte[] LExtraBits = [0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 2, 3, 5, 8];
    private static readonly int[] LBaseValue = [0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 20, 28, 60];
    private static readonly byte[] MExtraBits = [0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 3, 5, 8, 11];
    private static readonly int[] MBaseValue = [0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 24, 56, 312];

    // D symbols come in groups of four with 0, 1, ... 15 extra bits; each base follows on from the
    // previous symbol's range (0, 1, 2, 3, 4, 6, 8, 10, 12, 16, ...).
    private static readonly byte[] DExtraBits = Enumerable.Range(0, LzfseConstants.DSymbols).Select(i => (byte)(i / 4)).ToArray();
    private static readonly int[] DBaseValue = Enumerable.Range(0, LzfseConstants.DSymbols)
        .Select(i => Enumerable.Range(0, i).Sum(j => 1 << (j / 4))).ToArray();

    /// <summary>
    /// Decodes blocks from source[SourcePosition..SourceEnd) into destination[DestinationPosition..
    /// DestinationEnd) until the end-of-stream block (0), a lack of input (-1), a full window (-2)
    /// or corrupt data (-3). The state allows the call to be repeated once input or room is added.
    /// </summary>
    private static int DecodeInternal(ref LzfseDecoderState s, ReadOnlySpan<byte> source, Span<byte> destination)
    {
        while (true)
        {
            switch (s.BlockMagic)
            {
                case LzfseConstants.NoBlockMagic:
                {
                    var status = StartBlock(ref s, source, out var done);

                    if (status != StatusOk || done)
                    {
                        return status;
                    }

                    break;
                }

                case LzfseConstants.UncompressedBlockMagic:
                {
                    if (s.UncompressedNRawBytes == 0)
                    {
                        s.BlockMagic = LzfseConstants.NoBlockMagic;
                        break;
                    }

                    if (s.SourceEnd <= s.SourcePosition)
                    {
                        return StatusSourceEmpty;
                    }

                    if (s.DestinationEnd <= s.DestinationPosition)
                    {
                        return StatusDestinationFull;
                    }

                    var copySize = (int)Math.Min(s.UncompressedNRawBytes,
                        (uint)Math.Min(s.SourceEnd - s.SourcePosition, s.DestinationEnd - s.DestinationPosition));
                    source.Slice(s.SourcePosition, copySize).CopyTo(destination.Slice(s.DestinationPosition));
                    s.SourcePosition += copySize;
                    s.DestinationPosition += copySize;
                    s.UncompressedNRawBytes -= (uint)copySize;
                    break;
                }

                case LzfseConstants.CompressedV1BlockMagic:
                case LzfseConstants.CompressedV2BlockMagic:
                {
                    ref var bs = ref s.CompressedLzfseBlockState;

                    // The whole L/M/D payload is in the source since the block started.
                    var status = DecodeLmd(ref s, ref bs, source, destination);

                    if (status != StatusOk)
                    {
                        return status;
                    }

                    s.BlockMagic = LzfseConstants.NoBlockMagic;
                    s.SourcePosition += (int)bs.NLmdPayloadBytes;
                    break;
                }

                case LzfseConstants.CompressedLzvnBlockMagic:
                {
                    var status = DecodeLzvn(ref s, source, destination);

                    if (status != StatusOk)
                    {
                        return status;
                    }

                    break;
                }

                default:
                    return StatusError;
            }
        }
    }

    // Reads the next block header. A compressed LZFSE block is set up only when the whole block is
    // in the source: its literals are decoded here, and its L/M/D stream is made ready.
    private static int StartBlock(ref LzfseDecoderState s, ReadOnlySpan<byte> source, out bool endOfStream)
    {
        endOfStream = false;

        if (s.SourcePosition + 4 > s.SourceEnd)
        {
            return StatusSourceEmpty;
        }

        var magic = source.ReadUInt32LE(s.SourcePosition);

        switch (magic)
        {
            case LzfseConstants.EndOfStreamBlockMagic:
                s.SourcePosition += 4;
                endOfStream = true;
                return StatusOk;

            case LzfseConstants.UncompressedBlockMagic:
                // magic, n_raw_bytes
                if (s.SourcePosition + 8 > s.SourceEnd)
                {
                    return StatusSourceEmpty;
                }

                s.UncompressedNRawBytes = source.ReadUInt32LE(s.SourcePosition + 4);
                s.SourcePosition += 8;
                s.BlockMagic = magic;
                return StatusOk;

            case LzfseConstants.CompressedLzvnBlockMagic:
                // magic, n_raw_bytes, n_payload_bytes
                if (s.SourcePosition + 12 > s.SourceEnd)
                {
                    return StatusSourceEmpty;
                }

                s.LzvnNRawBytes = source.ReadUInt32LE(s.SourcePosition + 4);
                s.LzvnNPayloadBytes = source.ReadUInt32LE(s.SourcePosition + 8);
                s.LzvnDPrev = 0;
                s.SourcePosition += 12;
                s.BlockMagic = magic;
                return StatusOk;

            case LzfseConstants.CompressedV1BlockMagic:
            case LzfseConstants.CompressedV2BlockMagic:
            {
                LzfseCompressedBlockHeaderV1 header1;
                long headerSize;

                if (magic == LzfseConstants.CompressedV2BlockMagic)
                {
                    if (s.SourcePosition + LzfseCompressedBlockHeaderV1.V2FixedSize > s.SourceEnd)
                    {
                        return StatusSourceEmpty;
                    }

                    headerSize = LzfseCompressedBlockHeaderV1.V2HeaderSize(source, s.SourcePosition);

                    if (s.SourcePosition + headerSize > s.SourceEnd)
                    {
                        return StatusSourceEmpty;
                    }

                    if (LzfseCompressedBlockHeaderV1.DecodeV2(source, s.SourcePosition, (int)headerSize, out header1) != 0)
                    {
                        return StatusError;
                    }
                }
                else
                {
                    if (s.SourcePosition + LzfseCompressedBlockHeaderV1.Size > s.SourceEnd)
                    {
                        return StatusSourceEmpty;
                    }

                    header1 = LzfseCompressedBlockHeaderV1.ReadV1(source, s.SourcePosition);
                    headerSize = LzfseCompressedBlockHeaderV1.Size;
                }

                if (header1.Check() != 0)
                {
                    return StatusError;
                }

                // The header and both payloads must be in the source for the whole block.
                if (s.SourcePosition + headerSize + header1.NLiteralPayloadBytes + header1.NLmdPayloadBytes > s.SourceEnd)
                {
                    return StatusSourceEmpty;
                }

                s.SourcePosition += (int)headerSize;

                ref var bs = ref s.CompressedLzfseBlockState;
                bs.NLmdPayloadBytes = header1.NLmdPayloadBytes;
                bs.NMatches = header1.NMatches;
                FseDecoder.InitDecoderTable(LzfseConstants.LiteralStates, header1.LiteralFreq, bs.LiteralDecoder);
                FseDecoder.InitValueDecoderTable(LzfseConstants.LStates, header1.LFreq, LExtraBits, LBaseValue, bs.LDecoder);
                FseDecoder.InitValueDecoderTable(LzfseConstants.MStates, header1.MFreq, MExtraBits, MBaseValue, bs.MDecoder);
                FseDecoder.InitValueDecoderTable(LzfseConstants.DStates, header1.DFreq, DExtraBits, DBaseValue, bs.DDecoder);

                if (DecodeLiterals(ref s, ref bs, ref header1, source) != 0)
                {
                    return StatusError;
                }

                s.SourcePosition += (int)header1.NLiteralPayloadBytes;

                if (InitializeLmdStream(ref s, ref bs, ref header1, source) != 0)
                {
                    return StatusError;
                }

                s.BlockMagic = magic;
                return StatusOk;
            }

            default:
                return StatusError;
        }
    }

    // Runs the L/M/D triples of a compressed block: L literals, then a match of M bytes from D back
    // (D 0 repeats the previous distance). When the window fills mid-triple, the rest of it is saved.
    private static int DecodeLmd(
        ref LzfseDecoderState s,
        ref LzfseCompressedBlockDecoderState bs,
        ReadOnlySpan<byte> source,
        Span<byte> destination)
    {
        var lState = bs.LState;
        var mState = bs.MState;
        var dState = bs.DState;
        var ist = bs.LmdInStream;
        var srcStart = s.SourcePosition;
        var buf = srcStart + bs.LmdInBuf;
        var lit = bs.CurrentLiteralPos;
        var symbols = bs.NMatches;
        int l = bs.LValue, m = bs.MValue, d = bs.DValue;
        var dst = s.DestinationPosition;
        var status = StatusOk;

        // A pending L or M means a triple was interrupted by a full window: finish it first.
        var pending = l != 0 || m != 0;

        while (pending || symbols > 0)
        {
            if (!pending)
            {
                var flushResult = ist.Flush(buf, srcStart, source);

                if (flushResult.Status != 0)
                {
                    return StatusError;
                }

                buf = flushResult.BufferPtr;

                // One refill holds enough bits for all three values.
                l = FseDecoder.DecodeValue(ref lState, bs.LDecoder, ref ist);

                if (lit + l >= LzfseConstants.LiteralsPerBlock + 64)
                {
                    return StatusError;
                }

                m = FseDecoder.DecodeValue(ref mState, bs.MDecoder, ref ist);
                var newD = FseDecoder.DecodeValue(ref dState, bs.DDecoder, ref ist);
                d = newD != 0 ? newD : d;
                symbols--;

                // The match may not reach before the decoded output (D is -1 before the first one).
                if ((uint)d > (uint)(dst + l))
                {
                    return StatusError;
                }

                pending = true;
            }

            var room = s.DestinationEnd - dst;
            var n = Math.Min(l, room);
            bs.Literals.AsSpan(lit, n).CopyTo(destination.Slice(dst));
            lit += n;
            dst += n;
            l -= n;
            room -= n;

            if (l == 0)
            {
                n = Math.Min(m, room);

                if (d >= n)
                {
                    destination.Slice(dst - d, n).CopyTo(destination.Slice(dst));
                }
                else
                {
                    // Overlapping match: byte by byte repeats the last d bytes.
                    for (var i = 0; i < n; i++)
                    {
                        destination[dst + i] = destination[dst + i - d];
                    }
                }

                dst += n;
                m -= n;
            }

            if (l != 0 || m != 0)
            {
                status = StatusDestinationFull;
                break;
            }

            pending = false;
        }

        bs.LValue = l;
        bs.MValue = m;
        bs.DValue = d;
        bs.LState = lState;
        bs.MState = mState;
        bs.DState = dState;
        bs.LmdInStream = ist;
        bs.NMatches = symbols;
        bs.LmdInBuf = buf - srcStart;
        bs.CurrentLiteralPos = lit;
        s.DestinationPosition = dst;

        return status;
    }

    // Decodes an LZVN block one opcode at a time; an opcode runs only when its bytes and literals
    // are all in the source and its output fits the window, so decoding can stop between any two.
    private static int DecodeLzvn(ref LzfseDecoderState s, ReadOnlySpan<byte> source, Span<byte> destination)
    {
        while (true)
        {
            var srcEnd = (int)Math.Min(s.SourceEnd, s.SourcePosition + (long)s.LzvnNPayloadBytes);
            var srcLeft = srcEnd - s.SourcePosition;

            if (srcLeft < 1)
            {
                return s.LzvnNPayloadBytes == 0 ? StatusError : StatusSourceEmpty;
            }

            int op = source[s.SourcePosition];
            int opLen, l = 0, m = 0, d = s.LzvnDPrev;
            var endOfStream = false;

            switch (op)
            {
                case 0x06:
                    // End of stream: the opcode and 7 padding bytes.
                    opLen = 8;
                    endOfStream = true;
                    break;

                case 0x0e:
                case 0x16:
                    // nop
                    opLen = 1;
                    break;

                case >= 0x70 and <= 0x7f:
                case >= 0xd0 and <= 0xdf:
                case 0x1e or 0x26 or 0x2e or 0x36 or 0x3e:
                    return StatusError;

                case >= 0xa0 and <= 0xbf:
                    // Medium distance: 101LLMMM MMDDDDDD(low 2 bits of M first) DDDDDDDD.
                    opLen = 3;
                    l = (op >> 3) & 3;

                    if (srcLeft >= opLen)
                    {
                        int b1 = source[s.SourcePosition + 1], b2 = source[s.SourcePosition + 2];
                        m = (((op & 7) << 2) | (b1 & 3)) + 3;
                        d = (b2 << 6) | (b1 >> 2);
                    }

                    break;

                case 0xe0:
                    // Large literal: 16 + next byte.
                    opLen = 2;

                    if (srcLeft >= opLen)
                    {
                        l = source[s.SourcePosition + 1] + 16;
                    }

                    break;

                case > 0xe0 and <= 0xef:
                    // Small literal.
                    opLen = 1;
                    l = op & 0xf;
                    break;

                case 0xf0:
                    // Large match at the previous distance: 16 + next byte.
                    opLen = 2;

                    if (srcLeft >= opLen)
                    {
                        m = source[s.SourcePosition + 1] + 16;
                    }

                    break;

                case > 0xf0:
                    // Small match at the previous distance.
                    opLen = 1;
                    m = op & 0xf;
                    break;

                default:
                    // LLMMMDDD: up to 3 literals and a match of 3..10 bytes; the low three bits pick
                    // the distance form: 6 the previous distance, 7 two more bytes, else one more byte.
                    l = op >> 6;
                    m = ((op >> 3) & 7) + 3;

                    if ((op & 7) == 6)
                    {
                        opLen = 1;
                    }
                    else if ((op & 7) == 7)
                    {
                        opLen = 3;

                        if (srcLeft >= opLen)
                        {
                            d = source[s.SourcePosition + 1] | (source[s.SourcePosition + 2] << 8);
                        }
                    }
                    else
                    {
                        opLen = 2;

                        if (srcLeft >= opLen)
                        {
                            d = ((op & 7) << 8) | source[s.SourcePosition + 1];
                        }
                    }

                    break;
            }

            if (srcLeft < opLen + l)
            {
                // Short of the payload's own end the block is corrupt; else more input is due.
                return opLen + l > s.LzvnNPayloadBytes ? StatusError : StatusSourceEmpty;
            }

            if (l + m > s.LzvnNRawBytes)
            {
                return StatusError;
            }

            if (l + m > s.DestinationEnd - s.DestinationPosition)
            {
                return StatusDestinationFull;
            }

            if (m > 0 && (d == 0 || d > s.DestinationPosition + l))
            {
                return StatusError;
            }

            source.Slice(s.SourcePosition + opLen, l).CopyTo(destination.Slice(s.DestinationPosition));
            s.DestinationPosition += l;

            for (var i = 0; i < m; i++)
            {
                destination[s.DestinationPosition + i] = destination[s.DestinationPosition + i - d];
            }

            s.DestinationPosition += m;
            s.SourcePosition += opLen + l;
            s.LzvnNPayloadBytes -= (uint)(opLen + l);
            s.LzvnNRawBytes -= (uint)(l + m);

            if (m > 0)
            {
                s.LzvnDPrev = d;
            }

            if (endOfStream)
            {
                if (s.LzvnNPayloadBytes != 0 || s.LzvnNRawBytes != 0)
                {
                    return StatusError;
                }

                s.BlockMagic = LzfseConstants.NoBlockMagic;
                return StatusOk;
            }
        }
    }
}
