namespace LzfseSharp.Decoder;

/// <summary>Block magics and table sizes of the LZFSE format.</summary>
internal static class LzfseConstants
{
    public const uint NoBlockMagic = 0;
    public const uint EndOfStreamBlockMagic = 0x24787662;     // "bvx$"
    public const uint UncompressedBlockMagic = 0x2d787662;    // "bvx-"
    public const uint CompressedV1BlockMagic = 0x31787662;    // "bvx1"
    public const uint CompressedV2BlockMagic = 0x32787662;    // "bvx2"
    public const uint CompressedLzvnBlockMagic = 0x6e787662;  // "bvxn"

    public const int MatchesPerBlock = 10000;
    public const int LiteralsPerBlock = 4 * MatchesPerBlock;

    public const int LSymbols = 20;
    public const int MSymbols = 20;
    public const int DSymbols = 64;
    public const int LiteralSymbols = 256;
    public const int LStates = 64;
    public const int MStates = 64;
    public const int DStates = 256;
    public const int LiteralStates = 1024;
}
