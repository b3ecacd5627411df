using System.Buffers;
using LzfseSharp.Fse;

namespace LzfseSharp.Decoder;

/// <summary>
/// State of a bvx1/bvx2 block: its decoded literals, the decoding tables, and the L/M/D stream,
/// saved whenever decoding stops for a full output window so it can resume mid-match.
/// </summary>
internal struct LzfseCompressedBlockDecoderState
{
    public uint NMatches;
    public uint NLmdPayloadBytes;

    // Decoded literals; four are decoded at a time, so 64 bytes of slack follow the block's maximum.
    public byte[] Literals;
    public int CurrentLiteralPos;

    // L/M/D stream: bit reader, its position relative to the start of the L/M/D payload, the FSE
    // states, and the L, M, D values of a match not yet fully copied.
    public FseInStream LmdInStream;
    public int LmdInBuf;
    public ushort LState;
    public ushort MState;
    public ushort DState;
    public int LValue;
    public int MValue;
    public int DValue;

    public FseDecoderEntry[] LiteralDecoder;
    public FseValueDecoderEntry[] LDecoder;
    public FseValueDecoderEntry[] MDecoder;
    public FseValueDecoderEntry[] DDecoder;

    public static LzfseCompressedBlockDecoderState Rent() => new()
    {
        Literals = ArrayPool<byte>.Shared.Rent(LzfseConstants.LiteralsPerBlock + 64),
        LiteralDecoder = new FseDecoderEntry[LzfseConstants.LiteralStates],
        LDecoder = new FseValueDecoderEntry[LzfseConstants.LStates],
        MDecoder = new FseValueDecoderEntry[LzfseConstants.MStates],
        DDecoder = new FseValueDecoderEntry[LzfseConstants.DStates],
    };

    public void Return()
    {
        if (Literals != null)
        {
            ArrayPool<byte>.Shared.Return(Literals);
            Literals = null;
        }
    }
}
