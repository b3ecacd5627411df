using System.Text;
using PridaRo.Utils;

namespace PridaRo.Tests;

public class CryptoUtilsTests
{
    private static readonly byte[] Abc = Encoding.ASCII.GetBytes("abc");

    [Theory]
    [InlineData("MD5", "900150983cd24fb0d6963f7d28e17f72")]
    [InlineData("SHA1", "a9993e364706816aba3e25717850c26c9cd0d89d")]
    [InlineData("SHA256", "ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad")]
    [InlineData("SHA3-256", "3a985da74fe225b2045c172d6bd390bd855f086e3e9d525b46bfe24511431532")]
    [InlineData("RIPEMD160", "8eb208f7e05d987a9b044a8e98c6b087f15a0bfc")]
    public void Byte_hashes_match_the_published_test_vectors(string algorithm, string expected)
    {
        string actual = algorithm switch
        {
            "MD5" => CryptoUtils.MD5ByteHash(Abc),
            "SHA1" => CryptoUtils.Sha1ByteHash(Abc),
            "SHA256" => CryptoUtils.Sha256ByteHash(Abc),
            "SHA3-256" => CryptoUtils.Sha3ByteHash(Abc, 256),
            _ => CryptoUtils.RipeMDByteHash(Abc, 160),
        };
        Assert.Equal(expected, actual.ToLowerInvariant());
    }

    [Fact]
    public async Task File_hashes_read_the_file()
    {
        string file = Path.Combine(Directory.CreateTempSubdirectory("pr-hash-").FullName, "abc.txt");
        File.WriteAllBytes(file, Abc);
        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", (await CryptoUtils.Sha256FileHash(file)).ToLowerInvariant());
        Assert.Equal("352441c2", (await CryptoUtils.CRC32Hash(file)).ToLowerInvariant());
    }
}
