using LzfseSharp;

namespace LzfseSharp.Tests;

public class LzfseDecoderTests
{
    private static byte[] Data(string name) => File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", name));

    // Hands out at most a few bytes per read, so headers, LZVN opcodes and blocks arrive in pieces.
    private sealed class TrickleStream(byte[] data, int chunk) : MemoryStream(data)
    {
        public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, chunk));

        public override ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
            => base.ReadAsync(buffer[..Math.Min(buffer.Length, chunk)], cancellationToken);
    }

    // tiny: bvx-, text-small: bvxn, text-large and random: bvx2, mixed: two bvx2 blocks, empty: bvx$ only.
    [Theory]
    [InlineData("tiny")]
    [InlineData("text-small")]
    [InlineData("text-large")]
    [InlineData("random")]
    [InlineData("mixed")]
    [InlineData("empty")]
    public async Task BothCallsReturnTheOriginalBytes(string name)
    {
        var compressed = Data(name + ".lzfse");
        var original = Data(name + ".bin");

        var syncOutput = new MemoryStream();
        LzfseDecoder.Decompress(new MemoryStream(compressed), syncOutput);
        Assert.Equal(original, syncOutput.ToArray());

        var asyncOutput = new MemoryStream();
        await LzfseDecoder.DecompressAsync(new MemoryStream(compressed), asyncOutput);
        Assert.Equal(original, asyncOutput.ToArray());
    }

    [Theory]
    [InlineData("text-small")]
    [InlineData("mixed")]
    public async Task SourceHandingOutAFewBytesPerReadStillDecodes(string name)
    {
        var original = Data(name + ".bin");

        var syncOutput = new MemoryStream();
        LzfseDecoder.Decompress(new TrickleStream(Data(name + ".lzfse"), 3), syncOutput);
        Assert.Equal(original, syncOutput.ToArray());

        var asyncOutput = new MemoryStream();
        await LzfseDecoder.DecompressAsync(new TrickleStream(Data(name + ".lzfse"), 5), asyncOutput);
        Assert.Equal(original, asyncOutput.ToArray());
    }

    // More output than the window holds: a 1.5 MB bvx- block, then a bvxn block whose match copies
    // 10 bytes from 50000 back, so the window must flush and keep its history.
    [Fact]
    public void OutputLargerThanTheWindowKeepsMatchHistory()
    {
        var raw = new byte[1_500_000];
        new Random(7).NextBytes(raw);

        var stream = new MemoryStream();
        stream.Write("bvx-"u8);
        stream.Write(BitConverter.GetBytes(raw.Length));
        stream.Write(raw);
        stream.Write("bvxn"u8);
        stream.Write(BitConverter.GetBytes(10));  // raw bytes
        stream.Write(BitConverter.GetBytes(11));  // payload bytes
        stream.Write([0x3f, 0x50, 0xc3]);         // match M=10, D=50000
        stream.Write([0x06, 0, 0, 0, 0, 0, 0, 0]); // end of LZVN stream
        stream.Write("bvx$"u8);
        stream.Position = 0;

        var output = new MemoryStream();
        LzfseDecoder.Decompress(stream, output);

        Assert.Equal([.. raw, .. raw.AsSpan(raw.Length - 50000, 10).ToArray()], output.ToArray());
    }

    [Fact]
    public void TruncatedStreamThrowsEndOfStream()
    {
        var compressed = Data("mixed.lzfse");

        Assert.Throws<EndOfStreamException>(() =>
            LzfseDecoder.Decompress(new MemoryStream(compressed, 0, compressed.Length - 100), new MemoryStream()));
    }

    [Fact]
    public void DamagedStreamThrowsInvalidData()
    {
        var compressed = Data("text-large.lzfse");
        compressed[40] ^= 0xff;  // inside the bvx2 header's frequency tables

        Assert.Throws<InvalidDataException>(() =>
            LzfseDecoder.Decompress(new MemoryStream(compressed), new MemoryStream()));
    }

    [Fact]
    public async Task CancelledDecompressAsyncThrows()
    {
        using var cts = new CancellationTokenSource();
        cts.Cancel();

        await Assert.ThrowsAnyAsync<OperationCanceledException>(() =>
            LzfseDecoder.DecompressAsync(new MemoryStream(Data("text-large.lzfse")), new MemoryStream(), cts.Token).AsTask());
    }
}
