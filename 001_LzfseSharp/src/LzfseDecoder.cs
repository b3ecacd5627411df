/*
 * Streams LZFSE decompression. Decompress and DecompressAsync run a loop that calls DecodePass,
 * which runs DecodeInternal over the buffered input and the output window, and then act on its
 * return code. Code 0 writes the remaining output and ends, -1 refills the source buffer, -2
 * flushes finished output to free room, and any other code is treated as invalid data. The decoder
 * state keeps source and destination positions between passes, so those positions are synced with
 * the buffer and window around each refill or flush. DecodeLiterals and InitializeLmdStream fill a
 * compressed block's literals and set up its L/M/D bit-stream in the block state.
 */
using LzfseSharp.Decoder;
using LzfseSharp.Extensions;
using LzfseSharp.Fse;

namespace LzfseSharp;

public static partial class LzfseDecoder
{
    public static void Decompress(Stream source, Stream destination)
    {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentNullException.ThrowIfNull(destination);

        var sourceBuffer = new SourceBuffer();
        var window = new OutputWindow();
        // The rented block state, window and source buffer are all returned in the finally block,
        // so they are released on success, on a decoding exception and on an I/O exception.
        var state = new LzfseDecoderState
        {
            BlockMagic = 0,
            CompressedLzfseBlockState = LzfseCompressedBlockDecoderState.Rent(),
        };

        try
        {
            while (true)
            {
                var result = DecodePass(ref state, sourceBuffer, window);

                switch (result)
                {
                    case 0:
                        // Destination finished.
                        window.FlushRemaining(destination);
                        return;

                    case -1:
                        // Source underrun: refill the source buffer.
                        sourceBuffer.Position = state.SourcePosition;
                        bool filled = sourceBuffer.Fill(source);
                        state.SourcePosition = sourceBuffer.Position;

                        if (filled)
                        {
                            continue;
                        }

                        // Fill returning false while the decoder still needs input means the
                        // stream ended before the end-of-stream marker.
                        throw new EndOfStreamException("LZFSE stream ended before the end-of-stream marker.");

                    case -2:
                        // Destination full: drain finalized output.
                        var flushedBytes = window.Flush(destination);

                        // If the window is full but nothing can be flushed, another pass would
                        // make no progress and the loop would spin, so this is reported as invalid
                        // data.
                        if (flushedBytes == 0)
                        {
                            throw new InvalidDataException("The compressed data is not valid LZFSE.");
                        }

                        // The destination position is an offset into the window buffer, so it
                        // shifts back by the bytes flushed, e.g. 70000 with 65536 flushed becomes
                        // 4464.
                        state.DestinationPosition -= flushedBytes;
                        continue;

                    default:
                        throw new InvalidDataException("The compressed data is not valid LZFSE.");
                }
            }
        }
        finally
        {
            state.CompressedLzfseBlockState.Return();
            window.Return();
            sourceBuffer.Return();
        }
    }

    public static async ValueTask DecompressAsync(Stream source, Stream destination, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentNullException.ThrowIfNull(destination);

        var sourceBuffer = new SourceBuffer();
        var window = new OutputWindow();
        var state = new LzfseDecoderState
        {
            BlockMagic = 0,
            CompressedLzfseBlockState = LzfseCompressedBlockDecoderState.Rent(),
        };

        try
        {
            while (true)
            {
                // Cancellation is only checked between passes, not during a pass or a synchronous
                // DecodePass call.
                cancellationToken.ThrowIfCancellationRequested();

                var result = DecodePass(ref state, sourceBuffer, window);

                switch (result)
                {
                    case 0:
                        // Destination finished.
                        await window.FlushRemainingAsync(destination, cancellationToken).ConfigureAwait(false);
                        return;

                    case -1:
                        // Source underrun (not enough input): refill the source buffer.
                        sourceBuffer.Position = state.SourcePosition;
                        bool filled = await sourceBuffer.FillAsync(source, cancellationToken).ConfigureAwait(false);
                        state.SourcePosition = sourceBuffer.Position;

                        if (filled)
                        {
                            continue;
                        }

                        throw new EndOfStreamException("LZFSE stream ended before the end-of-stream marker.");

                    case -2:
                        // Destination full: drain finalized output.
                        var flushedBytes = await window.FlushAsync(destination, cancellationToken).ConfigureAwait(false);

                        if (flushedBytes == 0)
                        {
                            throw new InvalidDataException("The compressed data is not valid LZFSE.");
                        }

                        state.DestinationPosition -= flushedBytes;
                        continue;

                    default:
                        throw new InvalidDataException("The compressed data is not valid LZFSE.");
                }
            }
        }
        finally
        {
            state.CompressedLzfseBlockState.Return();
            window.Return();
            sourceBuffer.Return();
        }
    }

    /// <summary>
    /// Refreshes the readable and writable limits, decodes as far as those limits allow, then tells
    /// the window how far output was written so later flushes know what is finished.
    /// </summary>
    private static int DecodePass(ref LzfseDecoderState state, SourceBuffer sourceBuffer, OutputWindow window)
    {
        // Update source state.
        state.SourceEnd = sourceBuffer.Available;

        // Update destination state.
        state.DestinationEnd = window.WritableEnd;

        // Fully attempt to decompress the input data.
        var result = DecodeInternal(ref state, sourceBuffer.Data, window.Buffer);

        // Update destination writable staging position.
        window.Advance(state.DestinationPosition);

        return result;
    }

    // Decodes the literal stream with four interleaved FSE states; -1 means stream error.
    private static int DecodeLiterals(
        ref LzfseDecoderState s,
        ref LzfseCompressedBlockDecoderState bs,
        ref LzfseCompressedBlockHeaderV1 header1,
        ReadOnlySpan<byte> source)
    {
        FseInStream ist = default;

        // The bit-stream pointer starts at the end of the literal payload, SourcePosition plus
        // NLiteralPayloadBytes; Init and each Flush return the updated pointer.
        var strInPos = s.SourcePosition + (int)header1.NLiteralPayloadBytes;

        var initResult = ist.Init(header1.LiteralBits, strInPos, 0, source);

        if (initResult.Status != 0)
        {
            return -1;
        }
        else
        {
            strInPos = initResult.BufferPtr;
        }

        var state0 = header1.LiteralState[0];
        var state1 = header1.LiteralState[1];
        var state2 = header1.LiteralState[2];
        var state3 = header1.LiteralState[3];

        // Each iteration first refills the bit accumulator, then decodes one literal from each of
        // the four states in turn. For example, NLiterals of 8 gives two iterations, and state0
        // produces literals 0 and 4.
        for (uint i = 0; i < header1.NLiterals; i += 4)
        {
            var flushResult = ist.Flush(strInPos, 0, source);

            if (flushResult.Status != 0)
            {
                return -1;
            }
            else
            {
                strInPos = flushResult.BufferPtr;
            }

            bs.Literals[(int)i] = FseDecoder.Decode(ref state0, bs.LiteralDecoder, ref ist);
            bs.Literals[(int)i + 1] = FseDecoder.Decode(ref state1, bs.LiteralDecoder, ref ist);
            bs.Literals[(int)i + 2] = FseDecoder.Decode(ref state2, bs.LiteralDecoder, ref ist);
            bs.Literals[(int)i + 3] = FseDecoder.Decode(ref state3, bs.LiteralDecoder, ref ist);
        }

        // The read cursor is reset so the L/M/D decoding that follows takes literals from the
        // start of the array.
        bs.CurrentLiteralPos = 0;

        return 0;
    }

    // Initializes the L/M/D payload bit-stream and states.
    private static int InitializeLmdStream(
        ref LzfseDecoderState s,
        ref LzfseCompressedBlockDecoderState bs,
        ref LzfseCompressedBlockHeaderV1 header1,
        ReadOnlySpan<byte> source)
    {
        FseInStream ist = default;

        var strInPos = s.SourcePosition + (int)header1.NLmdPayloadBytes;

        // Unlike the literal stream, this Init receives SourcePosition as its lower bound.
        var initResult = ist.Init(header1.LmdBits, strInPos, s.SourcePosition, source);

        if (initResult.Status != 0)
        {
            return -1;
        }
        else
        {
            strInPos = initResult.BufferPtr;
        }

        bs.LState = header1.LState;
        bs.MState = header1.MState;
        bs.DState = header1.DState;

        // The stream pointer is kept as an offset from SourcePosition. For example, a position of
        // 100 and a pointer of 130 store 30.
        bs.LmdInBuf = strInPos - s.SourcePosition;
        bs.LValue = bs.MValue = 0;
        bs.DValue = -1;

        // The initialized stream is stored in the block state, so later L/M/D decoding continues
        // from the point where Init left it.
        bs.LmdInStream = ist;

        return 0;
    }
}
