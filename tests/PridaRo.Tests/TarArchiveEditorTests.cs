using PridaRo.Utils;
using SharpCompress.Archives;

namespace PridaRo.Tests;

public class TarArchiveEditorTests
{
    private static string[] Names(string archive)
    {
        using IArchive opened = TarArchiveEditor.OpenTarArchive(archive);
        return opened.Entries.Where(entry => !entry.IsDirectory).Select(entry => entry.Key!.TrimStart('.', '/')).Order().ToArray();
    }

    // Rewriting a .tar.xz goes through the 7-Zip library (SevenZipCompressor), which is not on Linux; .tgz is written here.
    [Fact]
    public void Delete_add_and_update_rewrite_the_compressed_tar()
    {
        string dir = Directory.CreateTempSubdirectory("pr-tar-").FullName, archive = Path.Combine(dir, "sample.tgz");
        using (var xz = new SharpCompress.Compressors.Xz.XZStream(File.OpenRead(Path.Combine("data", "sample.tar.xz"))))
        using (var gz = new ICSharpCode.SharpZipLib.GZip.GZipOutputStream(File.Create(archive)))
            xz.CopyTo(gz);   // the sample's three files as a gzip-compressed tar
        string added = Path.Combine(dir, "added.txt"), updated = Path.Combine(dir, "readme.txt");
        File.WriteAllText(added, "new\n");
        File.WriteAllText(updated, "changed\n");

        TarArchiveEditor.DeleteEntries(archive, ["docs/inner/numbers.txt"]);
        TarArchiveEditor.AddOrUpdateEntries(archive, new Dictionary<string, string> { ["added.txt"] = added, ["readme.txt"] = updated });

        Assert.Equal(["added.txt", "docs/notes.txt", "readme.txt"], Names(archive));
        using IArchive opened = TarArchiveEditor.OpenTarArchive(archive);
        using var reader = new StreamReader(opened.Entries.Single(entry => entry.Key!.EndsWith("readme.txt")).OpenEntryStream());
        Assert.Equal("changed\n", reader.ReadToEnd());
    }

    [Fact]
    public void Opening_gives_null_for_a_missing_file_and_the_disposed_archive_releases_its_file()
    {
        string dir = Directory.CreateTempSubdirectory("pr-tar-").FullName, archive = Path.Combine(dir, "sample.tar");
        Assert.Null(TarArchiveEditor.OpenTarArchive(Path.Combine(dir, "missing.tar")));
        using (var xz = new SharpCompress.Compressors.Xz.XZStream(File.OpenRead(Path.Combine("data", "sample.tar.xz"))))
        using (var tar = File.Create(archive))
            xz.CopyTo(tar);

        Assert.Equal(3, Names(archive).Length);
        using var exclusive = new FileStream(archive, FileMode.Open, FileAccess.ReadWrite, FileShare.None);   // throws while a handle is left open
    }
}
