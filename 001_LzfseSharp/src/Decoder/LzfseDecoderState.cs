namespace LzfseSharp.Decoder;

/// <summary>
/// Decoder state carried from pass to pass. Positions index the source buffer and the output
/// window; BlockMagic is the kind of the block being decoded (0 between blocks).
/// </summary>
internal struct LzfseDecoderState
{
    public int SourcePosition;
    public int SourceEnd;
    public int DestinationPosition;
    public int DestinationEnd;

    public uint BlockMagic;

    // bvx- block: bytes still to copy.
    public uint UncompressedNRawBytes;

    // bvxn block: bytes still to produce and to read, and the last match distance.
    public uint LzvnNRawBytes;
    public uint LzvnNPayloadBytes;
    public int LzvnDPrev;

    // bvx1/bvx2 block.
    public LzfseCompressedBlockDecoderState CompressedLzfseBlockState;
}
