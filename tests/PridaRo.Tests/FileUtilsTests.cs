using ICSharpCode.SharpZipLib.Zip;
using PridaRo.Utils;

namespace PridaRo.Tests;

public class FileUtilsTests
{
    [Fact]
    public void Flat_zip_bomb_score_counts_ratio_only_beside_size_or_crc_duplicates()
    {
        // 10 entries sharing CRC, size and ratio at 12 GiB: 10 + 10 + 10 + 15 + 60.
        Assert.Equal(105, FileUtils.ScoreFlatZipBombRisk(10, 10, 10, 12L << 30));
        // The same ratio alone, with no duplicated CRC or size, scores only the size band.
        Assert.Equal(15, FileUtils.ScoreFlatZipBombRisk(0, 0, 10, 12L << 30));
    }

    [Fact]
    public void Repeated_nested_payload_needs_four_identical_nested_zips()
    {
        Assert.True(FileUtils.IsRepeatedNestedZipPayload(4, 4, 4, 1, 1, 1));
        Assert.False(FileUtils.IsRepeatedNestedZipPayload(3, 3, 3, 1, 1, 1));
        Assert.False(FileUtils.IsRepeatedNestedZipPayload(4, 4, 4, 1, 1, 2));
    }

    [Fact]
    public async Task ScanForBomb_lets_a_plain_zip_through()
    {
        string zipPath = Path.Combine(Directory.CreateTempSubdirectory("pr-bomb-").FullName, "plain.zip");
        using (var zip = new ZipOutputStream(File.Create(zipPath)))
        {
            zip.PutNextEntry(new ZipEntry("readme.txt"));
            zip.Write("hello archive\n"u8);
        }
        Assert.True(await FileUtils.ScanForBomb(zipPath, null));
    }

    [Theory]
    [InlineData("sample.7z", "7z")]
    [InlineData("sample.cab", "cab")]
    [InlineData("sample.tar.xz", "xz")]
    [InlineData("sample.iso", "unknown")] // the ISO 9660 mark sits at 32 KiB, not at the start
    public void GuessFileFormat_reads_the_signature(string file, string format)
        => Assert.Equal(format, FileUtils.GuessFileFormat(File.ReadAllBytes(Path.Combine("data", file))[..40]));

    [Fact]
    public void Extension_checks_tell_the_archive_families_apart()
    {
        Assert.True(FileUtils.IsZipType(".docx"));
        Assert.True(FileUtils.IsTarType(".tgz"));
        Assert.True(FileUtils.IsCabType(".cab"));
        Assert.False(FileUtils.IsZipType(".txt"));
    }
}
