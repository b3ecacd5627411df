using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;

namespace PridaRo.Tests;

// The archive page's work that needs no window: its static helpers, called as the page calls them.
public class CorePageTests
{
    private static T Call<T>(string name, params object?[] args) =>
        (T)typeof(CorePage).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, args)!;

    [Fact]
    public void Nested_zip_is_detected_by_name_and_signature_and_the_stream_is_rewound()
    {
        // The probe reads from where the caller's stream stands and puts it back there.
        using var zip = new MemoryStream([0, 0, 0x50, 0x4B, 0x03, 0x04, 0, 0, 0, 0]);
        zip.Position = 2;
        Assert.True(Call<bool>("IsNestedZipCandidateStream", "inner/child.zip", zip));
        Assert.Equal(2, zip.Position);
        Assert.False(Call<bool>("IsNestedZipCandidateStream", "inner/child.zip", new MemoryStream("PK"u8.ToArray())));
        Assert.False(Call<bool>("IsNestedZipCandidateStream", "inner/child.txt", new MemoryStream([0x50, 0x4B, 0x03, 0x04])));
    }

    [Fact]
    public void Details_header_columns_map_to_their_sort_keys()
    {
        Assert.Equal(ArchiveSortMode.Date, Call<ArchiveSortMode>("GetArchiveSortModeForColumn", 2));
        Assert.Equal(ArchiveSortMode.Crc, Call<ArchiveSortMode>("GetArchiveSortModeForColumn", 6));
        Assert.Equal(ArchiveSortMode.Name, Call<ArchiveSortMode>("GetArchiveSortModeForColumn", 99));
    }

    [Fact]
    public void An_unsafe_entry_name_reaches_the_extraction_safety_check_instead_of_throwing()
    {
        Assert.Equal("docs/a.txt", Call<string>("GetExtractionEntryPath", "base/docs/a.txt", "base"));
        Assert.Equal("../evil.txt", Call<string>("GetExtractionEntryPath", "../evil.txt", "base"));
    }

    [Fact]
    public void Deleting_a_zip_entry_matches_its_name_ignoring_case_and_keeps_the_rest()
    {
        string path = Path.Combine(Directory.CreateTempSubdirectory("pr-corepage-").FullName, "a.zip");
        using (var create = ZipFile.Create(path))
        {
            create.BeginUpdate();
            create.Add(new StringDataSource("one"), "docs/one.txt");
            create.Add(new StringDataSource("two"), "two.txt");
            create.CommitUpdate();
        }

        using (var zip = new ZipFile(path))
        {
            zip.BeginUpdate();
            typeof(CorePage).GetMethod("DeleteZipEntryIfExists", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [zip, "DOCS/ONE.TXT"]); // the lookup ignores case
            zip.CommitUpdate();
        }

        using var check = new ZipFile(path);
        Assert.Equal(["two.txt"], check.Cast<ZipEntry>().Select(entry => entry.Name));
    }

    [Fact]
    public void Edit_in_place_writes_the_edited_copy_back_at_its_entry_path()
    {
        // SaveTemporaryFileAndUpdateArchiveAsync hands the tracked entry path, not the copy's file name, to the ZIP writer.
        string dir = Directory.CreateTempSubdirectory("pr-corepage-").FullName, path = Path.Combine(dir, "a.zip");
        using (var create = ZipFile.Create(path))
        {
            create.BeginUpdate();
            create.Add(new StringDataSource("old"), "docs/a.txt");
            create.CommitUpdate();
        }
        File.WriteAllText(Path.Combine(dir, "a.txt"), "new");

        Call<object>("UpdateFileInZip", path, "docs/a.txt", Path.Combine(dir, "a.txt"), path);

        using var check = new ZipFile(path);
        Assert.Equal(["docs/a.txt"], check.Cast<ZipEntry>().Select(entry => entry.Name));
        Assert.Equal("new", new StreamReader(check.GetInputStream(check.GetEntry("docs/a.txt"))).ReadToEnd());
    }

    [Fact]
    public void Repairing_a_password_protected_zip_keeps_its_entries_encrypted()
    {
        string dir = Directory.CreateTempSubdirectory("pr-corepage-").FullName, path = Path.Combine(dir, "a.zip");
        using (var create = ZipFile.Create(path))
        {
            create.Password = "secret";
            create.BeginUpdate();
            create.Add(new StringDataSource("hidden"), "a.txt");
            create.CommitUpdate();
        }
        var page = (CorePage)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(CorePage));
        page.szpsw = "secret";   // the password the page holds for the open archive

        typeof(CorePage).GetMethod("RepairZipArchive", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(page, [path]);

        using var check = new ZipFile(path) { Password = "secret" };
        Assert.True(check.GetEntry("a.txt").IsCrypted);
        Assert.Equal("hidden", new StreamReader(check.GetInputStream(check.GetEntry("a.txt"))).ReadToEnd());
    }

    private sealed class StringDataSource(string text) : IStaticDataSource
    {
        public Stream GetSource() => new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text));
    }

    [Fact]
    public void Unix_compress_clear_code_resets_the_table_and_skips_the_code_group_padding()
    {
        // 1F 9D 90: block mode, 16-bit codes at most. Nine-bit codes 'A' 'B' 257 256 (clear), zero
        // padding to the end of the nine-byte group, then 'C' 'D' 257; gzip -dc gives "ABABCDCD".
        using var input = new MemoryStream(Convert.FromHexString("1F9D9041840404080000000043880404"));
        using var output = new MemoryStream();
        Assert.True(Call<bool>("ExtractUnixCompressStream", input, output));
        Assert.Equal("ABABCDCD", System.Text.Encoding.ASCII.GetString(output.ToArray()));
    }
}
