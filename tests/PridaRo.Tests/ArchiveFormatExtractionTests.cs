using ICSharpCode.SharpZipLib.Zip;
using PridaRo.Utils;

namespace PridaRo.Tests;

public class ArchiveFormatExtractionTests
{
    private sealed class Interaction : IExtractionInteraction
    {
        public bool HasCanceled { get; set; }
        public Task CheckpointAsync() => Task.CompletedTask;
        public Task<ExtractionPasswordResult> RequestPasswordAsync(string entry, bool applyToAll, bool firstTry)
            => Task.FromResult(new ExtractionPasswordResult(true, false, null, true));
        public void ReportStagePercent(int percent) { }
        public void SetTotalEntries(long count) { }
        public void SetCurrentEntry(string name) { }
        public void UpdateProgress(long done, long total, bool updateLog = true) { }
        public void UpdateFileProgress(long done, long total) { }
        public void UpdateCrcCheckedCount(long count) { }
        public void RecordExtractedEntry(string name, bool directory, bool committed = false) { }
    }

    private static string Copy(string name)
    {
        string dir = Directory.CreateTempSubdirectory("pr-extract-").FullName, path = Path.Combine(dir, name);
        if (name == "sample.tgz")   // the sample's files as a gzip-compressed tar
            using (var xz = new SharpCompress.Compressors.Xz.XZStream(File.OpenRead(Path.Combine("data", "sample.tar.xz"))))
            using (var gz = new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(File.Create(path)))
                xz.CopyTo(gz);
        else File.Copy(Path.Combine("data", name), path);
        return path;
    }

    private static async Task<string> Extract(string archive, IExtractionInteraction interaction)
    {
        string destination = Path.Combine(Path.GetDirectoryName(archive)!, "out");
        await new ArchiveExtractionService(archive).ExtractAllFromZip(null, null, interaction, destination);
        return destination;
    }

    // Not here: .zip (its route writes Windows paths, "out\\docs\\notes.txt", so it runs on Windows).
    [Theory]
    [InlineData("sample.tar.xz")]
    [InlineData("sample.tgz")]
    [InlineData("sample.7z")]
    [InlineData("sample.cab")]
    [InlineData("sample-stored.cab")]
    [InlineData("sample.iso")]
    public async Task Every_format_extracts_its_files(string name)
    {
        string destination = await Extract(Copy(name), new Interaction());
        Assert.Equal("hello archive\n", File.ReadAllText(Path.Combine(destination, "readme.txt")));
        Assert.Equal("line one\nline two\n", File.ReadAllText(Path.Combine(destination, "docs", "notes.txt")));
    }

    [Fact]
    public async Task A_zip_entry_that_climbs_out_of_the_destination_is_refused()
    {
        string dir = Directory.CreateTempSubdirectory("pr-extract-").FullName, archive = Path.Combine(dir, "slip.zip");
        using (var zip = new ZipOutputStream(File.Create(archive)))
        {
            zip.PutNextEntry(new ZipEntry("../evil.txt"));
            zip.Write("x"u8);
        }
        await Assert.ThrowsAnyAsync<Exception>(() => Extract(archive, new Interaction()));
        Assert.False(File.Exists(Path.Combine(dir, "evil.txt")));
    }

    [Fact]
    public async Task Staged_extraction_prepares_then_commits_beside_an_existing_file()
    {
        string archive = Copy("sample.7z"), root = Path.GetDirectoryName(archive)!;
        string staging = Path.Combine(root, "stage"), destination = Path.Combine(root, "dest");
        Directory.CreateDirectory(destination);
        File.WriteAllText(Path.Combine(destination, "readme.txt"), "kept\n");

        await new ArchiveExtractionService(archive, null, true, true).PrepareAsync(staging, new Interaction());
        await ShellExtractionCommit.CommitAsync(staging, destination, new HashSet<string> { archive }, _ => Task.FromResult<bool?>(false));

        Assert.Equal("kept\n", File.ReadAllText(Path.Combine(destination, "readme.txt")));
        Assert.Equal(300, File.ReadAllLines(Path.Combine(destination, "docs", "inner", "numbers.txt")).Length);
    }
}
